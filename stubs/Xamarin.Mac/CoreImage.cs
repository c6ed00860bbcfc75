// Stand-in for Xamarin.Mac's bindings of macOS (CoreImage), written for this project.
using AppKit;

namespace CoreImage
{
	/// <summary>
	/// Reads an NSColor's components back, each from 0 to 1.
	/// </summary>
	public class CIColor
	{
		public CIColor(NSColor color)
		{
			Red = color.m_red;
			Green = color.m_green;
			Blue = color.m_blue;
		}

		public double Red { get; private set; }
		public double Green { get; private set; }
		public double Blue { get; private set; }
	}
}
