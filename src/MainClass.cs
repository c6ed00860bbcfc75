/*
 * Initializes AppKit, then runs the application's main event loop.
 */
using AppKit;
using Foundation;

namespace SpriteEd
{
	static class MainClass
	{
		static void Main (string[] args)
		{
			NSApplication.Init ();
			NSApplication.Main (args);
		}
	}
}
