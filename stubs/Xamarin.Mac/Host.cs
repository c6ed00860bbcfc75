// Stand-in for the macOS host's run loop, written for this project: the user's commands come from
// standard input, one a line, in place of the mouse and keyboard (see the README). Not part of the
// real bindings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using CoreGraphics;
using Foundation;

namespace AppKit
{
	internal class Host
	{
		private NSApplication m_application;
		private NSStoryboard m_storyboard;

		internal Host(NSApplication application, NSStoryboard storyboard)
		{
			m_application = application;
			m_storyboard = storyboard;
		}

		/// <summary>
		/// Runs commands until terminate: is accepted or the input ends. An exception is printed
		/// and the loop goes on; after each command the views marked NeedsDisplay are drawn.
		/// </summary>
		internal void Run()
		{
			Guard(Display);
			string line;
			while (m_application.m_running && (line = Console.In.ReadLine()) != null)
			{
				Guard(() => Execute(line.Trim()));
				Guard(Display);
			}
		}

		private static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Console.WriteLine("error: {0}: {1}", e.GetType().Name, e.Message);
			}
		}

		private void Execute(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			Func<int, string> rest = n => string.Join(" ", words.Skip(n));
			switch (words.Length == 0 ? "" : words[0])
			{
			case "":
				break;
			case "menu":
				Menu(rest(1));
				break;
			case "quit":
				Menu("terminate:");
				break;
			case "set":
				NSView view = Control(words[1]);
				view.SetValue(rest(2));
				SendAction(view);
				break;
			case "press":
				NSButton button = (NSButton)Control(words[1]);
				button.Press();
				SendAction(button);
				break;
			case "mouse":
				Mouse(words[1], Control(words[2]), double.Parse(words[3], CultureInfo.InvariantCulture), double.Parse(words[4], CultureInfo.InvariantCulture));
				break;
			case "context":
				Find(Control(words[1]).Menu.m_items, item => item.Title == rest(2), "menu item " + rest(2)).Activate();
				break;
			case "window":
				m_application.KeyWindow = Find(m_application.m_windows, window => window.Title == rest(1), "window " + rest(1));
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
			}
		}

		private static T Find<T>(IEnumerable<T> items, Func<T, bool> match, string what)
		{
			foreach (T item in items)
			{
				if (match(item))	return item;
			}
			throw new ArgumentException("no " + what);
		}

		private static IEnumerable<NSView> Views(NSWindow window)
		{
			return window == null || window.ContentViewController == null ? Enumerable.Empty<NSView>() : window.ContentViewController.View.Tree();
		}

		/// <summary>
		/// The key window's control with that storyboard id.
		/// </summary>
		private NSView Control(string id)
		{
			return Find(Views(m_application.KeyWindow), view => view.m_id == id, "control " + id);
		}

		private static IEnumerable<NSMenuItem> Items(NSMenu menu)
		{
			return menu.m_items.SelectMany(item => item.m_submenu == null ? new[] { item } : Items(item.m_submenu));
		}

		/// <summary>
		/// Calls the method of the target's class, or a base class, that is exported under the
		/// selector; false when there is none.
		/// </summary>
		private static bool Perform(NSObject target, string selector, NSObject sender)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = target == null ? null : target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(flags))
				{
					ExportAttribute export = method.GetCustomAttribute<ExportAttribute>();
					if (export != null && export.Selector == selector)
					{
						method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { sender }, null);
						return true;
					}
				}
			}
			return false;
		}

		private static void SendAction(NSView view)
		{
			NSControl control = view as NSControl;
			if (control != null && control.m_action != null && !Perform(control.m_target, control.m_action, control))
			{
				Console.WriteLine("no target for " + control.m_action);
			}
		}

		/// <summary>
		/// A segue item shows its destination in a new window; an action item goes to the first
		/// of the key window's content, the key window, its delegate, the application and its
		/// delegate that answers the selector.
		/// </summary>
		private void Menu(string name)
		{
			NSMenuItem item = Find(Items(m_application.m_mainMenu), i => i.Title == name || i.m_action == name, "menu item " + name);
			if (item.m_segue != null)
			{
				((NSWindowController)m_storyboard.InstantiateController(item.m_segue)).ShowWindow(item);
				return;
			}

			NSWindow key = m_application.KeyWindow;
			NSObject[] chain = { key == null ? null : key.ContentViewController, key, key == null ? null : key.Delegate, m_application, m_application.Delegate };
			if (!chain.Any(target => Perform(target, item.m_action, item)))
			{
				Console.WriteLine("no target for " + item.m_action);
			}
		}

		/// <summary>
		/// X and Y are in the view's own coordinates, origin at the bottom left; the event gets
		/// them in the window's.
		/// </summary>
		private static void Mouse(string kind, NSView view, double x, double y)
		{
			CGPoint point = new CGPoint(x, y);
			for (NSView v = view; v != null; v = v.Superview)
			{
				point.X += v.Frame.X;
				point.Y += v.Frame.Y;
			}
			NSEvent e = new NSEvent { LocationInWindow = point };
			switch (kind)
			{
			case "down":
				view.MouseDown(e);
				break;
			case "drag":
				view.MouseDragged(e);
				break;
			case "up":
				view.MouseUp(e);
				break;
			default:
				throw new ArgumentException("no mouse " + kind);
			}
		}

		/// <summary>
		/// A line for each open window, then one for each control of the key window.
		/// </summary>
		private void Show()
		{
			NSWindow key = m_application.KeyWindow;
			foreach (NSWindow window in m_application.m_windows)
			{
				Console.WriteLine("window \"{0}\"{1}{2}", window.Title, window == key ? " key" : "", window.DocumentEdited ? " edited" : "");
			}
			foreach (NSView view in Views(key).Skip(1))
			{
				Console.WriteLine("  {0} {1}", view.m_id, view.Describe());
			}
		}

		private void Display()
		{
			foreach (NSView view in m_application.m_windows.SelectMany(Views).Where(v => v.NeedsDisplay).ToList())
			{
				view.NeedsDisplay = false;
				view.DrawRect(new CGRect(0, 0, view.Frame.Width, view.Frame.Height));
			}
		}
	}
}
