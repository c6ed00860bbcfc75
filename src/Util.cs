/*
 * Static helpers for the binary file formats, colour conversion between Colour and the AppKit and
 * Core Graphics colour types, and a modal alert. Integers are four bytes with the least
 * significant first, booleans are one byte, and strings are a length followed by UTF-8 bytes.
 */
using System.IO;
using System.Text;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;

namespace SpriteEd
{
    public static class Util
    {
        /// <summary>
        /// Example: 0x01020304 is written as the bytes 04, 03, 02, 01.
        /// </summary>
        public static void WriteUint(Stream s, uint v)
        {
            for (int i = 0; i < 4; i++)
            {
                s.WriteByte((byte)(v & 0xff));
                v >>= 8;
            }
        }
        
        public static uint ReadUint(Stream s)
        {
            uint v = 0;
            for (int i = 0; i < 4; i++)
            {
                int b = s.ReadByte();
                // Byte i is shifted into bits 8i to 8i+7, undoing WriteUint's order.
                v |= (uint)(b << (i * 8));
            }

            return v;
        }

        public static void WriteBool(Stream s, bool b)
        {
            s.WriteByte(b ? (byte)0xff : (byte)0);
        }

        public static bool ReadBool(Stream s)
        {
            // Only 0xff reads as true; any other byte, or -1 at end of stream, reads as false.
            return s.ReadByte() == 0xff;
        }

        public static void WriteString(Stream s, string str)
        {
            byte[] d = Encoding.UTF8.GetBytes(str);
            WriteUint(s, (uint)d.Length);
            s.Write(d, 0, d.Length);
        }

        public static string ReadString(Stream s)
        {
            uint size = ReadUint(s);
            // The length must fit an array size and, on seekable streams, the bytes left, before
            // the buffer is allocated.
            if (size > int.MaxValue || (s.CanSeek && size > s.Length - s.Position))
            {
                throw new EndOfStreamException("String length exceeds the file size");
            }
            byte[] d = new byte[size];
            s.Read(d, 0, d.Length);
            return Encoding.UTF8.GetString(d);
        }

        public static void DisplayAlert(string title, string message)
        {
			var alert = new NSAlert
			{
				AlertStyle = NSAlertStyle.Critical,
				InformativeText = message,
				MessageText = title
			};

			alert.RunModal();
        }

		public static NSColor ColourNS(Colour c)
		{
			return NSColor.FromDeviceRgb(c.Red, c.Green, c.Blue);
		}
		
		/// <summary>
		/// Goes through CIColor and scales each 0 to 1 component to 0 to 255, truncating toward
		/// zero.
		/// </summary>
		public static Colour ColourNS(NSColor c)
		{
			CIColor x = new CIColor(c);
			return new Colour((byte)(255 * x.Red), (byte)(255 * x.Green), (byte)(255 * x.Blue));
		}

		public static CGColor ColourCG(Colour c)
		{
			// An opaque sRGB colour; the drawing methods that call this dispose the result.
			return CGColor.CreateSrgb(c.Red / 255.0f, c.Green / 255.0f, c.Blue / 255.0f, 1.0f);
		}
	}
}
