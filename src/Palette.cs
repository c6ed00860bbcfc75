/*
 * A fixed-size table of RGB colours that sprite cell values index into, with a binary form: a
 * four-byte count followed by red, green and blue bytes for each entry.
 */
using System.IO;

namespace SpriteEd
{
    public class Palette
    {
        private Colour[] m_palette;

        public Palette(uint size)
        {
            Size = size;
            m_palette = new Colour[size];

            for (int i = 0; i < size; i++)
            {
                m_palette[i] = new Colour();
            }
        }

        public uint Size
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Out-of-range reads return a new black Colour that is not stored, and out-of-range writes
        /// are dropped.
        /// </summary>
        public Colour this[uint index]
        {
            get
            {
                if (index < Size)
                {
                    return m_palette[index];
                }
                return new Colour();
            }
            set
            {
                if (index < Size)
                {
                    m_palette[index] = value;
                }
            }
        }

        /// <summary>
        /// On a seekable stream, a count that cannot fit in the remaining bytes at three per entry
        /// is rejected before anything is allocated; other streams skip this check.
        /// </summary>
        public static Palette Load(Stream s)
        {
            uint size = Util.ReadUint(s);
            if (s.CanSeek && size > (ulong)(s.Length - s.Position) / 3)
            {
                throw new EndOfStreamException("Palette size exceeds the file size");
            }

            Palette p = new Palette(size);

            for (uint i = 0; i < p.Size; i++)
            {
                p.m_palette[i].Red = (byte)s.ReadByte();
                p.m_palette[i].Green = (byte)s.ReadByte();
                p.m_palette[i].Blue = (byte)s.ReadByte();
            }

            return p;
        }

        public void Save(Stream s)
        {
            Util.WriteUint(s, Size);

            for (uint i = 0; i < Size; i++)
            {
                s.WriteByte(m_palette[i].Red);
                s.WriteByte(m_palette[i].Green);
                s.WriteByte(m_palette[i].Blue);
            }
        }
    }
}
