/*
 * A width-by-height grid of uint cells, used by the editor as palette indices, with deep copying
 * and a binary form: width, height, then every cell, column by column, as a little-endian
 * four-byte value.
 */
using System.IO;

using Foundation;

namespace SpriteEd
{
	public class Sprite : NSObject
	{
		private uint[,] m_data;
        
		public uint Width
		{
			get;
			private set;
		}
        
		public uint Height
		{
			get;
			private set;
		}

		public Sprite(uint width, uint height)
		{
			Width = width;
			Height = height;
			m_data = new uint[width, height];
		}
        
		/// <summary>
		/// CopyFrom sets the size and allocates the array, so this constructor needs nothing else.
		/// </summary>
		public Sprite(Sprite other)
		{
			CopyFrom(other);
		}
        
		/// <summary>
		/// Out-of-range reads give 0 and writes are dropped, so callers can index past the edges
		/// without an exception.
		/// </summary>
		public uint this[uint x, uint y]
		{
			get
			{
				if (x < Width && y < Height)
				{
					return m_data[x, y];
				}
				return 0;
			}
			set
			{
				if (x < Width && y < Height)
				{
					m_data[x, y] = value;
				}
			}
		}

		public static Sprite Load(Stream s)
		{
			Sprite sprite;
			
			uint width = Util.ReadUint(s);
			uint height = Util.ReadUint(s);

			// Each cell needs four bytes; the product is taken as ulong so a large width times
			// height cannot wrap past the check.
			if (s.CanSeek && (ulong)width * height > (ulong)(s.Length - s.Position) / 4)
			{
				throw new EndOfStreamException("Sprite data exceeds the file size");
			}

			sprite = new Sprite(width, height);

			for (uint x = 0; x < width; x++)
			{
				for (uint y = 0; y < height; y++)
				{
					sprite[x, y] = Util.ReadUint(s);
				}
			}

			return sprite;
		}

		public void Save(Stream s)
		{
			Util.WriteUint(s, Width);
			Util.WriteUint(s, Height);
            
			for (uint x = 0; x < Width; x++)
			{
				for (uint y = 0; y < Height; y++)
				{
					Util.WriteUint(s, this[x, y]);
				}
			}
		}
        
		/// <summary>
		/// Takes the other sprite's dimensions and a new array, so the target may change size;
		/// cells are copied one by one and no storage is shared.
		/// </summary>
		public void CopyFrom(Sprite from)
		{
			Width = from.Width;
			Height = from.Height;
			m_data = new uint[Width, Height];
			for (uint x = 0; x < Width; x++)
			{
				for (uint y = 0; y < Height; y++)
				{
					m_data[x, y] = from.m_data[x, y];
				}
			}
		}
	}
}
