using System.Collections.Generic;
using System.Linq;

namespace SpriteEd
{
	/// <summary>
	/// Code maps for a sprite set: sprite number to the character it stands for.
	/// </summary>
	public static class CodePoints
	{
		/// <summary>
		/// The printable ASCII codes 32 to 126, each its own character.
		/// </summary>
		public static readonly Dictionary<int, string> Ascii =
			Enumerable.Range(32, 95).ToDictionary(code => code, code => ((char)code).ToString());

		/// <summary>
		/// The C64's screen codes 0 to 63: "@", "A" to "Z", "[", "£", "]", up and left arrows, then
		/// the same characters as ASCII 32 to 63.
		/// </summary>
		public static readonly Dictionary<int, string> C64 =
			Enumerable.Range(0, 64).ToDictionary(code => code, code => code < 32 ? "@ABCDEFGHIJKLMNOPQRSTUVWXYZ[£]↑←".Substring(code, 1) : ((char)code).ToString());
	}
}
