using System.IO;

using Xunit;

namespace SpriteEd.Tests
{
	public class FileTests
	{
		private const uint MAGIC = 0x5D75547D;

		private static MemoryStream Stream(params uint[] values)
		{
			MemoryStream stream = new MemoryStream();
			foreach (uint value in values)
			{
				Util.WriteUint(stream, value);
			}
			stream.Position = 0;
			return stream;
		}

		[Fact]
		public void SavedSetLoadsBackEqual()
		{
			Palette palette = new Palette(4);
			palette[1] = new Colour(255, 0, 0);
			palette[2] = new Colour(10, 20, 30);
			SpriteSet set = new SpriteSet(SpriteSet.SetType.C64ColourSprite, 12, 21, palette, true, true, CodePoints.C64);
			set[5][11, 20] = 3;
			set[5][0, 1] = 2;
			MemoryStream stream = new MemoryStream();
			set.Save(stream);
			stream.Position = 0;

			SpriteSet loaded = SpriteSet.Load(stream);

			Assert.Equal(SpriteSet.SetType.C64ColourSprite, loaded.Type);
			Assert.Equal(new uint[] { 12, 21, 12, 21 }, new[] { loaded.Width, loaded.Height, loaded[5].Width, loaded[5].Height });
			Assert.True(loaded.DoubleWidth && loaded.DoubleHeight);
			Assert.Equal(4u, loaded.Palette.Size);
			Assert.Equal(new byte[] { 255, 0, 0, 10, 20, 30 }, new[] { loaded.Palette[1].Red, loaded.Palette[1].Green, loaded.Palette[1].Blue,
				loaded.Palette[2].Red, loaded.Palette[2].Green, loaded.Palette[2].Blue });
			Assert.Equal(CodePoints.C64, loaded.CodeSet);
			Assert.Equal(new uint[] { 3, 2, 0 }, new[] { loaded[5][11, 20], loaded[5][0, 1], loaded[5][1, 0] });

			Assert.Throws<SpriteEdException>(() => SpriteSet.Load(Stream(MAGIC + 1, 0, 0, 1, 1)));
		}

		[Fact]
		public void LoadersRefuseSizesPastTheEndOfTheStream()
		{
			Assert.Equal(7u, Sprite.Load(Stream(1, 1, 7))[0, 0]);
			Assert.Throws<EndOfStreamException>(() => Sprite.Load(Stream(1, 2, 7)));
			Assert.Throws<EndOfStreamException>(() => Palette.Load(Stream(2, 0)));
			Assert.Equal("A", Util.ReadString(Stream(1, 'A')));
			Assert.Throws<EndOfStreamException>(() => Util.ReadString(Stream(5, 'A')));
			// 256 sprites of 1 by 1 need 1024 bytes; a palette past the end comes out the same way.
			Assert.Throws<SpriteEdException>(() => SpriteSet.Load(Stream(MAGIC, 0, 0, 1, 1)));
			Assert.Throws<SpriteEdException>(() => SpriteSet.Load(Stream(MAGIC, 0, 100)));
		}
	}
}
