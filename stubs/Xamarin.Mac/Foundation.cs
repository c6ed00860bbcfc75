// Stand-in for Xamarin.Mac's bindings of macOS (Foundation), written for this project: only what
// src/ calls and what the stand-in needs to load the storyboard. Not the real bindings.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation
{
	/// <summary>
	/// Names a class for the storyboard's customClass.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// Names the selector a method answers to.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute(string selector)
		{
			Selector = selector;
		}

		public string Selector { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute(string selector) : base(selector)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}

	public class NSObject : IDisposable
	{
		public NSObject()
		{
		}

		public NSObject(IntPtr handle)
		{
		}

		/// <summary>
		/// There is no native object behind this one, so there is nothing to release.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Reads this object's own part of its storyboard element; the storyboard builds the
		/// children it asks for.
		/// </summary>
		internal virtual void Decode(XElement element, AppKit.NSStoryboard.Scene scene)
		{
		}
	}

	public class NSBundle : NSObject
	{
	}

	public class NSNotification : NSObject
	{
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}

	public class NSUndoManager : NSObject
	{
		private Stack<KeyValuePair<NSObject, Action<NSObject>>> m_actions = new Stack<KeyValuePair<NSObject, Action<NSObject>>>();

		public void RegisterUndo(NSObject target, Action<NSObject> undoOperation)
		{
			m_actions.Push(new KeyValuePair<NSObject, Action<NSObject>>(target, undoOperation));
		}

		/// <summary>
		/// The name would title the Undo menu item, which the stand-in does not show.
		/// </summary>
		public void SetActionName(string actionName)
		{
		}

		public void RemoveAllActions()
		{
			m_actions.Clear();
		}

		/// <summary>
		/// Calls the newest registration with its target; with none, does nothing.
		/// </summary>
		public void Undo()
		{
			if (m_actions.Count > 0)
			{
				KeyValuePair<NSObject, Action<NSObject>> action = m_actions.Pop();
				action.Value(action.Key);
			}
		}
	}
}
