// Stand-in for Xamarin.Mac's bindings of macOS (AppKit's views and controls), written for this
// project: only what src/ calls and what the stand-in needs to load the storyboard and take the
// user's commands. Not the real bindings; nothing is drawn on a screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue
	{
		Off = 0,
		On = 1
	}

	public enum NSViewLayerContentsRedrawPolicy
	{
		OnSetNeedsDisplay = 2
	}

	public class NSColor : NSObject
	{
		internal double m_red, m_green, m_blue;

		/// <summary>
		/// Components are kept from 0 to 1, as the byte over 255.
		/// </summary>
		public static NSColor FromDeviceRgb(byte red, byte green, byte blue)
		{
			return new NSColor { m_red = red / 255.0, m_green = green / 255.0, m_blue = blue / 255.0 };
		}
	}

	public class NSEvent : NSObject
	{
		public CGPoint LocationInWindow { get; internal set; }
	}

	public class NSGraphicsContext : NSObject
	{
		private static NSGraphicsContext s_current = new NSGraphicsContext();
		private CGContext m_port = new CGContext();

		public static NSGraphicsContext CurrentContext
		{
			get { return s_current; }
		}

		public CGContext GraphicsPort
		{
			get { return m_port; }
		}
	}

	[Register("NSMenu")]
	public class NSMenu : NSObject
	{
		internal List<NSMenuItem> m_items = new List<NSMenuItem>();

		public void AddItem(NSMenuItem newItem)
		{
			m_items.Add(newItem);
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			foreach (XElement item in element.Element("items").Elements())
			{
				AddItem((NSMenuItem)scene.Build(item));
			}
		}
	}

	[Register("NSMenuItem")]
	public class NSMenuItem : NSObject
	{
		private EventHandler m_handler;
		// From the storyboard: the selector of an action item, the destination of a segue item.
		internal string m_action;
		internal string m_segue;
		internal NSMenu m_submenu;

		public NSMenuItem()
		{
		}

		public NSMenuItem(string title, EventHandler handler)
		{
			Title = title;
			m_handler = handler;
		}

		public string Title { get; set; }
		public long Tag { get; set; }

		internal void Activate()
		{
			if (m_handler != null)	m_handler(this, EventArgs.Empty);
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			Title = (string)element.Attribute("title");
			Tag = (long?)element.Attribute("tag") ?? 0;
			XElement submenu = element.Element("menu");
			if (submenu != null)	m_submenu = (NSMenu)scene.Build(submenu);
		}
	}

	[Register("NSView")]
	public class NSView : NSObject
	{
		// The storyboard id that the user's commands name the view by.
		internal string m_id;
		// Set on a window's content view only; the others find the window through their superview.
		internal NSWindow m_window;
		internal List<NSView> m_subviews = new List<NSView>();

		public NSView()
		{
		}

		public NSView(IntPtr handle) : base(handle)
		{
		}

		public NSView(CGRect frameRect)
		{
			Frame = frameRect;
		}

		public CGRect Frame { get; set; }
		public NSView Superview { get; private set; }
		public bool NeedsDisplay { get; set; }
		public NSMenu Menu { get; set; }
		public bool WantsLayer { get; set; }
		public NSViewLayerContentsRedrawPolicy LayerContentsRedrawPolicy { get; set; }

		public NSWindow Window
		{
			get { return m_window ?? (Superview == null ? null : Superview.Window); }
		}

		public virtual void DrawRect(CGRect dirtyRect)
		{
		}

		public virtual void MouseDown(NSEvent theEvent)
		{
		}

		public virtual void MouseDragged(NSEvent theEvent)
		{
		}

		public virtual void MouseUp(NSEvent theEvent)
		{
		}

		public virtual bool AcceptsFirstResponder()
		{
			return false;
		}

		/// <summary>
		/// With a null view, turns a point in the window into one in this view by taking off the
		/// frame origins from here up to the window.
		/// </summary>
		public CGPoint ConvertPointFromView(CGPoint point, NSView fromView)
		{
			for (NSView view = this; view != null; view = view.Superview)
			{
				point.X -= view.Frame.X;
				point.Y -= view.Frame.Y;
			}
			return point;
		}

		/// <summary>
		/// This view and all below it, in storyboard order.
		/// </summary>
		internal IEnumerable<NSView> Tree()
		{
			return new[] { this }.Concat(m_subviews.SelectMany(view => view.Tree()));
		}

		/// <summary>
		/// The kind and value that the show command prints.
		/// </summary>
		internal virtual string Describe()
		{
			return "customView " + GetType().Name;
		}

		/// <summary>
		/// Takes the value of a set command.
		/// </summary>
		internal virtual void SetValue(string value)
		{
			throw new ArgumentException(m_id + " takes no value");
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			m_id = (string)element.Attribute("id");
			XElement frame = element.Element("rect");
			Frame = new CGRect((double)frame.Attribute("x"), (double)frame.Attribute("y"),
				(double)frame.Attribute("width"), (double)frame.Attribute("height"));
			foreach (XElement subview in element.Elements("subviews").Elements())
			{
				NSView view = (NSView)scene.Build(subview);
				view.Superview = this;
				m_subviews.Add(view);
			}
		}
	}

	public class NSControl : NSView
	{
		// From the storyboard's action connection.
		internal NSObject m_target;
		internal string m_action;

		public NSControl()
		{
		}

		public NSControl(IntPtr handle) : base(handle)
		{
		}

		public NSControl(CGRect frameRect) : base(frameRect)
		{
		}
	}

	[Register("NSTextField")]
	public class NSTextField : NSControl
	{
		public string StringValue { get; set; }

		/// <summary>
		/// The leading integer of the string, 0 when there is none.
		/// </summary>
		public int IntValue
		{
			get
			{
				Match number = Regex.Match(StringValue ?? "", @"^\s*[-+]?\d+");
				return number.Success ? (int)Math.Clamp(double.Parse(number.Value, CultureInfo.InvariantCulture), int.MinValue, int.MaxValue) : 0;
			}
			set
			{
				StringValue = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		internal override string Describe()
		{
			return "textField \"" + StringValue + "\"";
		}

		internal override void SetValue(string value)
		{
			StringValue = value;
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			base.Decode(element, scene);
			StringValue = (string)NSStoryboard.Scene.Cell(element).Attribute("title") ?? "";
		}
	}

	[Register("NSStepper")]
	public class NSStepper : NSControl
	{
		private double m_value, m_min, m_max;

		/// <summary>
		/// Always within MinValue to MaxValue.
		/// </summary>
		public int IntValue
		{
			get { return (int)m_value; }
			set { m_value = Math.Max(m_min, Math.Min(m_max, value)); }
		}

		public double MinValue
		{
			get { return m_min; }
			set { m_min = value; IntValue = IntValue; }
		}

		public double MaxValue
		{
			get { return m_max; }
			set { m_max = value; IntValue = IntValue; }
		}

		internal override string Describe()
		{
			return string.Format(CultureInfo.InvariantCulture, "stepper {0} {1}..{2}", IntValue, m_min, m_max);
		}

		internal override void SetValue(string value)
		{
			IntValue = int.Parse(value, CultureInfo.InvariantCulture);
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			base.Decode(element, scene);
			XElement cell = NSStoryboard.Scene.Cell(element);
			m_min = (double?)cell.Attribute("minValue") ?? 0;
			m_max = (double?)cell.Attribute("maxValue") ?? 0;
			IntValue = (int)((double?)cell.Attribute("doubleValue") ?? 0);
		}
	}

	[Register("NSButton")]
	public class NSButton : NSControl
	{
		private bool m_checkbox;
		private string m_title;

		public NSCellStateValue State { get; set; }

		/// <summary>
		/// A checkbox toggles; other buttons only send their action.
		/// </summary>
		internal void Press()
		{
			if (m_checkbox)	State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
		}

		internal override string Describe()
		{
			return m_checkbox ? "checkbox " + (State == NSCellStateValue.On ? "on" : "off") : "button \"" + m_title + "\"";
		}

		internal override void SetValue(string value)
		{
			if (!m_checkbox)	base.SetValue(value);
			State = value == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			base.Decode(element, scene);
			XElement cell = NSStoryboard.Scene.Cell(element);
			m_checkbox = (string)cell.Attribute("type") == "check";
			m_title = (string)cell.Attribute("title");
			State = (string)cell.Attribute("state") == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
		}
	}

	[Register("NSColorWell")]
	public class NSColorWell : NSControl
	{
		public NSColor Color { get; set; }

		internal override string Describe()
		{
			return string.Format(CultureInfo.InvariantCulture, "colorWell {0} {1} {2}",
				Math.Round(Color.m_red * 255), Math.Round(Color.m_green * 255), Math.Round(Color.m_blue * 255));
		}

		/// <summary>
		/// Takes red, green and blue from 0 to 255.
		/// </summary>
		internal override void SetValue(string value)
		{
			byte[] rgb = value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();
			Color = NSColor.FromDeviceRgb(rgb[0], rgb[1], rgb[2]);
		}
	}

	/// <summary>
	/// Holds a popup's items and its selection; the button reads through it.
	/// </summary>
	[Register("NSPopUpButtonCell")]
	public class NSPopUpButtonCell : NSObject
	{
		internal NSMenu m_menu;
		private int m_selected;

		public NSMenuItem SelectedItem
		{
			get { return m_selected >= 0 && m_selected < m_menu.m_items.Count ? m_menu.m_items[m_selected] : null; }
		}

		public void SelectItem(long index)
		{
			m_selected = (int)index;
		}

		/// <summary>
		/// With no item of that tag the selection stays.
		/// </summary>
		public void SelectItemWithTag(long tag)
		{
			int index = m_menu.m_items.FindIndex(item => item.Tag == tag);
			if (index >= 0)	m_selected = index;
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			XElement menu = element.Element("menu");
			m_menu = (NSMenu)scene.Build(menu);
			m_selected = Math.Max(0, menu.Descendants("menuItem").ToList().FindIndex(item => (string)item.Attribute("state") == "on"));
		}
	}

	[Register("NSPopUpButton")]
	public class NSPopUpButton : NSControl
	{
		private NSPopUpButtonCell m_cell;

		public NSMenuItem SelectedItem
		{
			get { return m_cell.SelectedItem; }
		}

		public long SelectedTag
		{
			get { return SelectedItem == null ? -1 : SelectedItem.Tag; }
		}

		public void SelectItem(long index)
		{
			m_cell.SelectItem(index);
		}

		internal override string Describe()
		{
			return string.Format(CultureInfo.InvariantCulture, "popUpButton \"{0}\" tag {1}", SelectedItem == null ? "" : SelectedItem.Title, SelectedTag);
		}

		/// <summary>
		/// Selects the item with that title.
		/// </summary>
		internal override void SetValue(string value)
		{
			int index = m_cell.m_menu.m_items.FindIndex(item => item.Title == value);
			if (index < 0)	throw new ArgumentException(m_id + " has no item " + value);
			SelectItem(index);
		}

		internal override void Decode(XElement element, NSStoryboard.Scene scene)
		{
			base.Decode(element, scene);
			m_cell = (NSPopUpButtonCell)scene.Build(NSStoryboard.Scene.Cell(element));
		}
	}
}
