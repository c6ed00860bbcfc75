// Stand-in for Xamarin.Mac's bindings of macOS (CoreGraphics), written for this project. Drawing
// is not rebuilt: a CGContext's calls do nothing.
using System;

namespace CoreGraphics
{
	public struct CGPoint
	{
		public double X;
		public double Y;

		public CGPoint(double x, double y)
		{
			X = x;
			Y = y;
		}
	}

	public struct CGRect
	{
		public double X;
		public double Y;
		public double Width;
		public double Height;

		public CGRect(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	public enum CGPathDrawingMode
	{
		Stroke = 2
	}

	public class CGColor : IDisposable
	{
		/// <summary>
		/// Red, green, blue and alpha are ignored in this stub, so the color holds no components,
		/// unlike CoreGraphics, which builds the color from them.
		/// </summary>
		public static CGColor CreateSrgb(double red, double green, double blue, double alpha)
		{
			return new CGColor();
		}

		public void Dispose()
		{
		}
	}

	public class CGContext
	{
		public void SetFillColor(CGColor color)
		{
		}

		public void FillRect(CGRect rect)
		{
		}

		public void SetLineWidth(double width)
		{
		}

		public void SetStrokeColor(CGColor color)
		{
		}

		public void MoveTo(double x, double y)
		{
		}

		public void AddLineToPoint(double x, double y)
		{
		}

		public void DrawPath(CGPathDrawingMode mode)
		{
		}

		public void ClipToRect(CGRect rect)
		{
		}
	}
}
