using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Xunit;

// The program has one shared application, so one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpriteEd.Tests
{
	/// <summary>
	/// Runs the program as its user does: the commands, with the panels' and alerts' answers, on
	/// standard input, in a folder of the test's own.
	/// </summary>
	public abstract class ProgramTest : IDisposable
	{
		private readonly string m_folder = Directory.CreateTempSubdirectory("spriteed").FullName;

		public void Dispose()
		{
			Directory.Delete(m_folder, true);
		}

		protected string Path(string name)
		{
			return System.IO.Path.Combine(m_folder, name);
		}

		/// <summary>
		/// The program's output; no command may fail.
		/// </summary>
		protected static string Run(params string[] lines)
		{
			TextReader input = Console.In;
			TextWriter output = Console.Out;
			StringWriter written = new StringWriter();
			Console.SetIn(new StringReader(string.Join("\n", lines)));
			Console.SetOut(written);
			try
			{
				typeof(SpriteSet).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
			}
			finally
			{
				Console.SetIn(input);
				Console.SetOut(output);
			}
			Assert.DoesNotContain("error:", written.ToString());
			return written.ToString();
		}

		/// <summary>
		/// What each show command printed.
		/// </summary>
		protected static string[] Shows(string output)
		{
			return Regex.Matches(output, "(window .*\n)+(  .*\n)*").Select(match => match.Value).ToArray();
		}

		/// <summary>
		/// The sprite view's point at the centre of a cell of an 8 by 8 sprite.
		/// </summary>
		protected static string Cell(int column, int row)
		{
			return string.Format("{0} {1}", 32 * column + 16, 240 - 32 * row);
		}

		protected static string Click(int column, int row)
		{
			return "mouse down spriteEdit " + Cell(column, row) + "\nmouse up spriteEdit " + Cell(column, row);
		}

		protected static SpriteSet Load(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return SpriteSet.Load(stream);
			}
		}

		/// <summary>
		/// Rows from the top, # for a set cell, without the empty rows at the bottom.
		/// </summary>
		protected static string Picture(Sprite sprite)
		{
			string[] rows = Enumerable.Range(0, (int)sprite.Height)
				.Select(y => string.Concat(Enumerable.Range(0, (int)sprite.Width).Select(x => sprite[(uint)x, (uint)y] != 0 ? '#' : '.')))
				.ToArray();
			return string.Join("|", rows.Reverse().SkipWhile(row => !row.Contains('#')).Reverse());
		}
	}
}
