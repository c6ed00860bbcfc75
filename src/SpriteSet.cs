/*
 * A set of 256 sprites sharing one type tag, palette, size, doubling flags and a map from integer
 * codes to strings, with a binary file format. Save writes a magic number, the type, the palette,
 * width, height, both flags, the map's count and pairs, then all 256 sprites; Load reads the same
 * fields in the same order, so the two must change together. Each stored sprite carries its own
 * width and height, which Load takes as written. Both methods turn IOException, including
 * EndOfStreamException from the size checks, into SpriteEdException.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Foundation;

namespace SpriteEd
{
    public class SpriteSet
    {
        public enum SetType
        {
            Custom,
            Mono8x8,
            Mono16x16,
            C64CharacterSet,
            C64MonoSprite,
            C64ColourSprite,
            MonoCharacterSet,
            SpectrumNext256
        }

        /// <summary>
        /// Number of sprites in every set; the byte indexer covers exactly this range.
        /// </summary>
        private const uint SET_SIZE = 256;
        private const uint MAGIC = 0x5D75547D;
        private Sprite[] m_sprite;

        public SetType Type
        {
            get;
            private set;
        }

        public Palette Palette
        {
            get;
            private set;
        }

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

        public bool DoubleWidth
        {
            get;
            private set;
        }

        public bool DoubleHeight
        {
            get;
            private set;
        }

        public Dictionary<int, string> CodeSet
        {
            get;
            private set;
        }

        public uint Size
        {
            get
            {
                return SET_SIZE;
            }
        }

        /// <summary>
        /// Fills every slot with a blank sprite of the given size; the palette and code map are
        /// kept as references, not copied.
        /// </summary>
        public SpriteSet(SetType type, uint width, uint height, Palette pal,
                         bool double_width, bool double_height, Dictionary<int, string> codeset)
        {
            Type = type;
            Palette = pal;
            Width = width;
            Height = height;
            DoubleWidth = double_width;
            DoubleHeight = double_height;
            CodeSet = codeset;
            m_sprite = new Sprite[SET_SIZE];
            for (uint i = 0; i < SET_SIZE; i++)
            {
                m_sprite[i] = new Sprite(Width, Height);
            }
        }

        /// <summary>
        /// A byte index can only be 0 to 255, so it always falls inside the 256 slots.
        /// </summary>
        public Sprite this[byte index]
        {
            get
            {
                return m_sprite[index];
            }
        }

        public static SpriteSet Load(Stream s)
        {
            try
            {
                if (Util.ReadUint(s) != MAGIC)
                {
                    throw new SpriteEdException("Not a sprite set file");
                }

                SpriteSet set;
                
                SetType type = (SetType)Util.ReadUint(s);
                Palette palette = Palette.Load(s);
                uint width = Util.ReadUint(s);
                uint height = Util.ReadUint(s);
                // The 256 sprites need at least width times height times four bytes each, so a
                // size above the remaining bytes divided by 1024 is rejected; a 16x16 set, for
                // example, needs at least 262,144 bytes left.
                if (s.CanSeek && (ulong)width * height > (ulong)(s.Length - s.Position) / (4 * SET_SIZE))
                {
                    throw new SpriteEdException("Sprite size exceeds the file size");
                }
                bool double_width = Util.ReadBool(s);
                bool double_height = Util.ReadBool(s);
                Dictionary<int, string> codeSet = new Dictionary<int, string>();

                uint codesets = Util.ReadUint(s);
                for (uint i = 0; i < codesets; i++)
                {
                    // A repeated code overwrites the earlier pair through the indexer, so the last
                    // one read wins.
                    int code = (int)Util.ReadUint(s);
                    string codeMap = Util.ReadString(s);
                    codeSet[code] = codeMap;
                }

                // The constructor's blank sprites are replaced straight away by the ones read from
                // the stream.
                set = new SpriteSet(type, width, height, palette, double_width, double_height, codeSet);
                
                for (uint i = 0; i < SET_SIZE; i++)
                {
                    set.m_sprite[i] = Sprite.Load(s);
                }

                return set;
            }
            catch (IOException e)
            {
                throw new SpriteEdException(e.Message);
            }
        }

        public void Save(Stream s)
        {
            try
            {
                Util.WriteUint(s, MAGIC);
                Util.WriteUint(s, (uint)Type);
                Palette.Save(s);
                Util.WriteUint(s, Width);
                Util.WriteUint(s, Height);
                Util.WriteBool(s, DoubleWidth);
                Util.WriteBool(s, DoubleHeight);
                // The count goes before the pairs so Load knows how many to read.
                Util.WriteUint(s, (uint)CodeSet.Count);

                foreach (KeyValuePair<int, string> c in CodeSet)
                {
                    Util.WriteUint(s, (uint)c.Key);
                    Util.WriteString(s, c.Value);
                }
                
                for (uint i = 0; i < SET_SIZE; i++)
                {
                    m_sprite[i].Save(s);
                }
            }
            catch (IOException e)
            {
                throw new SpriteEdException(e.Message);
            }
        }
    }
}
