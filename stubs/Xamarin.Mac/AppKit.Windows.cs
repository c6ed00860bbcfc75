// Stand-in for Xamarin.Mac's bindings of macOS (AppKit's application, windows, controllers, alerts
// and panels), written for this project: only what src/ calls and what the stand-in needs to load
// the storyboard and take the user's commands. Not the real bindings. Alerts and panels print
// their question and take the answer from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Foundation;

namespace AppKit
{
	public enum NSAlertStyle
	{
		Warning = 0,
		Critical = 2
	}

	public enum NSAlertButtonReturn : long
	{
		First = 1000,
		Second = 1001,
		Third = 1002
	}

	public enum NSPanelButtonType : long
	{
		Cancel = 0,
		Ok = 1
	}

	public enum NSApplicationTerminateReply
	{
		Cancel = 0,
		Now = 1
	}

	[Register("NSViewController")]
	public class NSViewController : NSObject
	{
		public NSViewController(IntPtr handle) : base(handle)
		{
		}

		public NSView View { get; set; }
		public virtual NSObject RepresentedObject { get; set; }

		public virtual void ViewDidLoad()
		{
		}

		public virtual void ViewDidAppear()
		{
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			View = (NSView)scene.Build(element.Element("view"));
		}
	}

	public class NSWindowDelegate : NSObject
	{
		public virtual NSUndoManager WillReturnUndoManager(NSWindow window)
		{
			return null;
		}

		public virtual bool WindowShouldClose(NSObject sender)
		{
			return true;
		}
	}

	[Register("NSWindow")]
	public class NSWindow : NSObject
	{
		private NSViewController m_contentViewController;

		public string Title { get; set; }
		public bool DocumentEdited { get; set; }
		public NSWindowDelegate Delegate { get; set; }

		/// <summary>
		/// Its view becomes the window's content.
		/// </summary>
		public NSViewController ContentViewController
		{
			get
			{
				return m_contentViewController;
			}
			set
			{
				m_contentViewController = value;
				value.View.m_window = this;
			}
		}

		/// <summary>
		/// The window is no longer open; another open window becomes key.
		/// </summary>
		public void Close()
		{
			NSApplication.SharedApplication.m_windows.Remove(this);
			if (NSApplication.SharedApplication.KeyWindow == this)
			{
				NSApplication.SharedApplication.KeyWindow = NSApplication.SharedApplication.m_windows.LastOrDefault();
			}
		}

		/// <summary>
		/// Closes when the delegate allows it.
		/// </summary>
		[Export("performClose:")]
		public void PerformClose(NSObject sender)
		{
			if (Delegate == null || Delegate.WindowShouldClose(this))	Close();
		}

		[Export("undo:")]
		private void Undo(NSObject sender)
		{
			NSUndoManager manager = Delegate == null ? null : Delegate.WillReturnUndoManager(this);
			if (manager != null)	manager.Undo();
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			Title = (string)element.Attribute("title");
		}
	}

	[Register("NSWindowController")]
	public class NSWindowController : NSObject
	{
		public NSWindow Window { get; private set; }

		public NSViewController ContentViewController
		{
			get { return Window.ContentViewController; }
			set { Window.ContentViewController = value; }
		}

		/// <summary>
		/// The window opens and becomes key, and its content appears.
		/// </summary>
		public void ShowWindow(NSObject sender)
		{
			NSApplication application = NSApplication.SharedApplication;
			if (!application.m_windows.Contains(Window))	application.m_windows.Add(Window);
			application.KeyWindow = Window;
			if (ContentViewController != null)	ContentViewController.ViewDidAppear();
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			Window = (NSWindow)scene.Build(element.Element("window"));
		}
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching(NSNotification notification)
		{
		}

		public virtual void WillTerminate(NSNotification notification)
		{
		}

		public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
		{
			return NSApplicationTerminateReply.Now;
		}
	}

	[Register("NSApplication")]
	public class NSApplication : NSObject
	{
		// The open windows, in the order they opened.
		internal List<NSWindow> m_windows = new List<NSWindow>();
		internal NSMenu m_mainMenu;
		internal bool m_running = true;

		public static NSApplication SharedApplication { get; private set; }
		public NSApplicationDelegate Delegate { get; set; }
		public NSWindow KeyWindow { get; internal set; }

		public NSWindow[] DangerousWindows
		{
			get { return m_windows.ToArray(); }
		}

		/// <summary>
		/// A fresh shared application.
		/// </summary>
		public static void Init()
		{
			SharedApplication = new NSApplication();
		}

		/// <summary>
		/// Builds the application from the Main storyboard, shows its initial window and runs the
		/// user's commands until terminate: is accepted or the input ends.
		/// </summary>
		public static void Main(string[] args)
		{
			NSStoryboard storyboard = NSStoryboard.FromName("Main", null);
			storyboard.InstantiateApplication();
			((NSWindowController)storyboard.InstantiateInitialController()).ShowWindow(SharedApplication);
			if (SharedApplication.Delegate != null)	SharedApplication.Delegate.DidFinishLaunching(new NSNotification());
			new Host(SharedApplication, storyboard).Run();
		}

		[Export("terminate:")]
		public void Terminate(NSObject sender)
		{
			if (Delegate == null || Delegate.ApplicationShouldTerminate(this) == NSApplicationTerminateReply.Now)
			{
				if (Delegate != null)	Delegate.WillTerminate(new NSNotification());
				m_running = false;
			}
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			m_mainMenu = (NSMenu)scene.Build(element.Element("menu"));
		}
	}

	public class NSAlert : NSObject
	{
		private List<string> m_buttons = new List<string>();

		public NSAlertStyle AlertStyle { get; set; }
		public string InformativeText { get; set; }
		public string MessageText { get; set; }

		public void AddButton(string title)
		{
			m_buttons.Add(title);
		}

		/// <summary>
		/// Prints the alert and reads the number of a button, counted from 1; at the end of the
		/// input the last button. With no buttons it is an OK-only alert and reads nothing.
		/// </summary>
		public long RunModal()
		{
			Console.WriteLine("alert: " + MessageText);
			Console.WriteLine("  " + InformativeText);
			for (int i = 0; i < m_buttons.Count; i++)
			{
				Console.WriteLine("  {0} {1}", i + 1, m_buttons[i]);
			}

			if (m_buttons.Count == 0)	return (long)NSAlertButtonReturn.First;
			// Any other answer is asked again.
			while (true)
			{
				string line = Console.In.ReadLine();
				int button;
				if (line == null)	return (long)NSAlertButtonReturn.First + m_buttons.Count - 1;
				if (int.TryParse(line.Trim(), out button) && button >= 1 && button <= m_buttons.Count)
				{
					return (long)NSAlertButtonReturn.First + button - 1;
				}
			}
		}
	}

	public class NSSavePanel : NSObject
	{
		public string Title { get; set; }
		public string[] AllowedFileTypes { get; set; }
		public bool ShowsTagField { get; set; }
		public NSUrl Url { get; private set; }

		/// <summary>
		/// Prints the title and reads a path; an empty line or the end of the input cancels.
		/// </summary>
		public long RunModal()
		{
			Console.WriteLine("panel: " + Title);
			string line = Console.In.ReadLine();
			if (string.IsNullOrWhiteSpace(line))	return (long)NSPanelButtonType.Cancel;
			Url = new NSUrl(line.Trim());
			return (long)NSPanelButtonType.Ok;
		}
	}

	public class NSOpenPanel : NSSavePanel
	{
	}
}
