// Stand-in for Xamarin.Mac's bindings of macOS (AppKit's NSStoryboard), written for this project:
// reads the plain Interface Builder XML that src/Main.storyboard holds. Not the real bindings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using Foundation;

namespace AppKit
{
	public class NSStoryboard : NSObject
	{
		private XElement m_document;

		/// <summary>
		/// Reads name.storyboard from the program's folder.
		/// </summary>
		public static NSStoryboard FromName(string name, NSBundle storyboardBundleOrNil)
		{
			return new NSStoryboard { m_document = XElement.Load(Path.Combine(AppContext.BaseDirectory, name + ".storyboard")) };
		}

		public NSObject InstantiateInitialController()
		{
			return InstantiateController((string)m_document.Attribute("initialViewController"));
		}

		/// <summary>
		/// Builds the application scene: the shared application's main menu and delegate.
		/// </summary>
		internal void InstantiateApplication()
		{
			InstantiateController((string)m_document.Descendants("application").First().Attribute("id"));
		}

		/// <summary>
		/// Builds the scene whose first object has this id, connects it and returns that object.
		/// </summary>
		internal NSObject InstantiateController(string id)
		{
			XElement objects = m_document.Descendants("objects").First(o => (string)o.Elements().First().Attribute("id") == id);
			Scene scene = new Scene(this);
			NSObject controller = objects.Elements().Select(scene.Build).ToList().First();
			scene.Connect();
			return controller;
		}

		/// <summary>
		/// The objects of one scene by id, and the connections between them.
		/// </summary>
		internal class Scene
		{
			private NSStoryboard m_storyboard;
			private Dictionary<string, NSObject> m_objects = new Dictionary<string, NSObject>();
			private List<KeyValuePair<NSObject, XElement>> m_connections = new List<KeyValuePair<NSObject, XElement>>();

			internal Scene(NSStoryboard storyboard)
			{
				m_storyboard = storyboard;
			}

			internal static XElement Cell(XElement control)
			{
				return control.Elements().First(e => (string)e.Attribute("key") == "cell");
			}

			/// <summary>
			/// Makes the object of an element: its customClass, else the AppKit class that the
			/// element names (textField is NSTextField). The application is the shared one.
			/// </summary>
			internal NSObject Build(XElement element)
			{
				string name = element.Name.LocalName;
				string className = (string)element.Attribute("customClass")
					?? (name == "customView" ? "NSView" : "NS" + char.ToUpperInvariant(name[0]) + name.Substring(1));
				NSObject o = name == "application" ? NSApplication.SharedApplication : Create(className);

				string id = (string)element.Attribute("id");
				if (id != null)	m_objects[id] = o;
				foreach (XElement connection in element.Elements("connections").Elements())
				{
					m_connections.Add(new KeyValuePair<NSObject, XElement>(o, connection));
				}
				o.Decode(element, this);
				return o;
			}

			/// <summary>
			/// Sets outlets, binds actions and joins window controllers to their content; then
			/// the view controllers' ViewDidLoad runs.
			/// </summary>
			internal void Connect()
			{
				foreach (KeyValuePair<NSObject, XElement> connection in m_connections)
				{
					XElement c = connection.Value;
					string selector = (string)c.Attribute("selector");
					string destination = (string)c.Attribute("destination");
					switch (c.Name.LocalName)
					{
					case "outlet":
						SetOutlet(connection.Key, (string)c.Attribute("property"), m_objects[destination]);
						break;
					case "action":
						NSControl control = connection.Key as NSControl;
						if (control != null)
						{
							control.m_target = m_objects[(string)c.Attribute("target")];
							control.m_action = selector;
						}
						else
						{
							((NSMenuItem)connection.Key).m_action = selector;
						}
						break;
					case "segue":
						if ((string)c.Attribute("kind") == "relationship")
						{
							((NSWindowController)connection.Key).ContentViewController = (NSViewController)m_storyboard.InstantiateController(destination);
						}
						else
						{
							((NSMenuItem)connection.Key).m_segue = destination;
						}
						break;
					}
				}
				foreach (NSViewController controller in m_objects.Values.OfType<NSViewController>())
				{
					controller.ViewDidLoad();
				}
			}

			/// <summary>
			/// The class registered under that name in the loaded assemblies that use this one,
			/// made through its (IntPtr) constructor where it has one.
			/// </summary>
			private static NSObject Create(string className)
			{
				Assembly bindings = typeof(NSObject).Assembly;
				Type type = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == bindings || a.GetReferencedAssemblies().Any(r => r.Name == bindings.GetName().Name))
					.SelectMany(a => a.GetTypes())
					.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == className);
				if (type == null)	throw new ArgumentException("no class registered as " + className);

				BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				ConstructorInfo handle = type.GetConstructor(flags, null, new[] { typeof(IntPtr) }, null);
				return (NSObject)(handle != null ? handle.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type, true));
			}

			/// <summary>
			/// Sets the property of that name, private ones and those of base classes too.
			/// </summary>
			private static void SetOutlet(NSObject owner, string property, NSObject value)
			{
				BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase;
				for (Type type = owner.GetType(); type != null; type = type.BaseType)
				{
					PropertyInfo outlet = type.GetProperty(property, flags);
					if (outlet != null)
					{
						outlet.SetValue(owner, value);
						return;
					}
				}
				throw new ArgumentException(owner.GetType().Name + " has no outlet " + property);
			}
		}
	}
}
