/*
 * Handles the application-level menu commands for sprite-set editor windows. These cover quitting
 * with unsaved changes, opening and reverting .sprset files, an in-app cut/copy/paste buffer, and
 * exporting the key window's sprite set as raw bytes, assembler or C source. Commands that edit,
 * save or revert act on the key window's ViewController through the ViewController property and
 * return early when there is none. All three exports share StreamSpriteSet, which packs pixels
 * into bytes and passes each byte to a writer callback, so the callers differ only in how they
 * format those bytes. Load, save and export failures are caught and reported through
 * Util.DisplayAlert.
 */
using System;
using System.IO;
using Foundation;
using AppKit;

namespace SpriteEd
{
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		public AppDelegate ()
		{
		}

		public override void DidFinishLaunching (NSNotification notification)
		{
		}

		public override void WillTerminate (NSNotification notification)
		{
		}

		public override NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender)
		{
			// Defaults to Cancel, so quitting is refused unless a branch below sets Now.
			NSApplicationTerminateReply reply = NSApplicationTerminateReply.Cancel;

			bool edited = false;
			// DocumentEdited is set by ViewController when the sprite editor reports an edit and
			// cleared after a successful save, so any true value here means some window has
			// unsaved changes.
			foreach (NSWindow window in NSApplication.SharedApplication.DangerousWindows)
			{
				edited = edited || window.DocumentEdited;
			}

			if (edited)
			{
				NSAlert alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					InformativeText = "Save changes to document(s) before closing window?",
					MessageText = "Save Document"
				};
				alert.AddButton("Save");
				alert.AddButton("Delete");
				alert.AddButton("Cancel");

				// Buttons map in the order they were added: First is Save, Second is Delete (quit
				// and discard changes), and anything else, Cancel included, keeps the app running.
				switch (alert.RunModal())
				{
				case (int)NSAlertButtonReturn.First:
					// Untitled windows get a Save As panel and the others are rewritten to their
					// Url; once one save fails or is cancelled, && skips the remaining saves and
					// quitting is refused.
					bool saved = true;
					foreach (NSWindow window in NSApplication.SharedApplication.DangerousWindows)
					{
						if (window.DocumentEdited)
						{
							ViewController controller = window.ContentViewController as ViewController;
							if (controller.Untitled)
							{
								saved = saved && controller.SaveAs();
							}
							else
							{
								saved = saved && controller.Save();
							}
						}
					}
					if (saved)	reply = NSApplicationTerminateReply.Now;
					break;
				case (int)NSAlertButtonReturn.Second:
					reply = NSApplicationTerminateReply.Now;
					break;
				default:
					break;
				}
			}
			else
			{
				reply = NSApplicationTerminateReply.Now;
			}

			return reply;
		}

		/// <summary>
		/// Null when no window is key or the key window is not an editor.
		/// </summary>
		private ViewController ViewController
		{
			get
			{
				return NSApplication.SharedApplication.KeyWindow?.ContentViewController as ViewController;
			}
		}

		[Export ("saveDocumentAs:")]
		private void OnSaveDocumentAs (NSObject sender)
		{
			if (ViewController == null)	return;
			ViewController.SaveAs();
		}

		[Export ("saveDocument:")]
		private void OnSaveDocument (NSObject sender)
		{
			ViewController controller = ViewController;
			if (controller == null)	return;
			// A document with no file yet must go through the Save As panel, because Save writes
			// nothing without a Url.
			if (controller.Untitled)
			{
				controller.SaveAs();
			}
			else
			{
				controller.Save();
			}
		}

		[Export ("openDocument:")]
		private void OnOpenDocument (NSObject sender)
		{
			NSOpenPanel openPanel = new NSOpenPanel()
			{
				Title = "Open Sprite Set",
				AllowedFileTypes = new string[] {"sprset"}
			};
			
			if (openPanel.RunModal() == (int)NSPanelButtonType.Ok)
			{
				try
				{
					using FileStream stream = System.IO.File.OpenRead(openPanel.Url.Path);
					SpriteSet set = SpriteSet.Load(stream);
					stream.Close();
					// Each opened file gets a new window from the Main storyboard's initial
					// controller; Url is assigned after ShowWindow because its setter writes the
					// window title.
					NSWindowController windowController = NSStoryboard.FromName("Main", null).InstantiateInitialController() as NSWindowController;
					windowController.ShowWindow(this);
					ViewController controller = windowController.ContentViewController as ViewController;
					controller.SpriteSet = set;
					controller.Url = openPanel.Url;
				}
				catch (Exception e)
				{
					Util.DisplayAlert("Error loading sprite set", e.Message);
				}
			}
		}

		[Export ("revertDocumentToSaved:")]
		private void OnRevertDocumentToSaved (NSObject sender)
		{
			ViewController controller = ViewController;
			if (controller == null)	return;
			// Reloads from the window's current Url and replaces the sprite set, which resets the
			// steppers and editor to sprite 0.
			try
			{
				using FileStream stream = System.IO.File.OpenRead(controller.Url.Path);
				SpriteSet set = SpriteSet.Load(stream);
				stream.Close();
				controller.SpriteSet = set;
			}
			catch (Exception e)
			{
				Util.DisplayAlert("Error reverting sprite set", e.Message);
			}
		}

		/// <summary>
		/// Internal clipboard shared by every window rather than the system pasteboard, so a sprite
		/// cut in one window can be pasted into another; it is kept until the next cut or copy.
		/// </summary>
		Sprite m_copy = null;

		[Export ("cut:")]
		private void OnCut (NSObject sender)
		{
			if (ViewController == null)	return;
			m_copy = ViewController.CutOrCopy(true);
		}

		[Export ("copy:")]
		private void OnCopy (NSObject sender)
		{
			if (ViewController == null)	return;
			m_copy = ViewController.CutOrCopy(false);
		}

		[Export ("paste:")]
		private void OnPaste (NSObject sender)
		{
			if (ViewController == null)	return;
			// Pasting before any cut or copy does nothing.
			if (m_copy != null)	ViewController.Paste(m_copy);
		}

		/// <summary>
		/// Blank means every pixel holds palette index 0.
		/// </summary>
		private bool IsSpriteBlank (Sprite s)
		{
			for (uint x = 0; x < s.Width; x++)
			{
				for (uint y = 0; y < s.Height; y++)
				{
					if (s[x, y] != 0)	return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Emits sprites in index order and each sprite row by row from the top. Each row is packed
		/// into whole bytes with the leftmost pixel in the highest bits, and the last byte is
		/// padded with zero bits when the width is not a multiple of the pixels per byte. When
		/// export_blank is false, all-zero sprites are left out entirely.
		/// </summary>
		private void StreamSpriteSet (Action<byte> write, SpriteSet set, bool export_blank)
		{
			// Bit depth follows palette size; 2 colours, and any size not listed below, use 1 bit
			// per pixel.
			int bits_per_pixel = 1;
			switch (set.Palette.Size)
			{
			case 4:	bits_per_pixel = 2;	break;
			case 16:	bits_per_pixel = 4;	break;
			case 256:	bits_per_pixel = 8;	break;
			}
			for (uint n = 0; n < set.Size; n++)
			{
				Sprite sprite = set[(byte)n];
				if (export_blank || !IsSpriteBlank(sprite))
				{
					for (uint y = 0; y < sprite.Height; y++)
					{
						switch (bits_per_pixel)
						{
						case 1:
							// Any non-zero index sets a bit; for example, a 10-pixel row gives two
							// bytes, with pixels 8 and 9 in bits 7 and 6 of the second byte and
							// its other bits left 0.
							for (uint x = 0; x < sprite.Width; x += 8)
							{
								uint mask = 0x80;
								uint pixels = 0;
								for (uint n2 = 0; n2 < 8; n2++)
								{
									if ((x + n2 < sprite.Width) && sprite[x + n2, y] != 0) pixels |= mask;
									mask >>= 1;
								}
								write((byte)pixels);
							}
							break;
						case 2:
							// Four pixels per byte, for example indexes 3,0,1,2 pack to
							// 0xC0|0x00|0x04|0x02 = 0xC6 (198).
							for (uint x = 0; x < sprite.Width; x += 4)
							{
								uint pixels = sprite[x, y] << 6;	// 0xc0
								if (x + 1 < sprite.Width)	pixels |= sprite[x + 1, y] << 4;	// 0x30
								if (x + 2 < sprite.Width)	pixels |= sprite[x + 2, y] << 2;	// 0x0C
								if (x + 3 < sprite.Width)	pixels |= sprite[x + 3, y];	// 0x03
								write((byte)pixels);
							}
							break;
						case 3:
							break;
						case 4:
							// Two pixels per byte, for example indexes 5 and 10 pack to 0x5A (90).
							for (uint x = 0; x < sprite.Width; x += 2)
							{
								uint pixels = sprite[x, y] << 4;
								if (x + 1 < sprite.Width)	pixels |= sprite[x + 1, y];
								write((byte)pixels);
							}
							break;
						case 8:
							for (uint x = 0; x < sprite.Width; x++)
							{
								write((byte)sprite[x, y]);
							}
							break;
						}
					}

				}
			}
		}

		[Export ("exportBinary:")]
		private void ExportBinary (NSObject sender)
		{
			if (NSApplication.SharedApplication.KeyWindow == null)	return;
			NSSavePanel savePanel = new NSSavePanel()
			{
				Title = "Export binary",
				ShowsTagField = false
			};

			if (savePanel.RunModal() == (int)NSPanelButtonType.Ok)
			{
				try
				{
					ViewController controller = ViewController;
					// Character sets keep blank sprites so each block stays at its character's
					// position; other set types drop blank sprites, so output positions no longer
					// match sprite numbers.
					bool export_blank = (controller.SpriteSet.Type == SpriteSet.SetType.C64CharacterSet || controller.SpriteSet.Type == SpriteSet.SetType.MonoCharacterSet);
					using FileStream stream = System.IO.File.Create(savePanel.Url.Path);
					StreamSpriteSet((byte b) => { stream.WriteByte(b); }, controller.SpriteSet, export_blank);
					stream.Close();
				}
				catch (Exception e)
				{
					Util.DisplayAlert("Error exporting sprite set", e.Message);
				}
			}
		}

		[Export ("exportAssembly:")]
		private void ExportAssembly (NSObject sender)
		{
			if (NSApplication.SharedApplication.KeyWindow == null)	return;
			NSSavePanel savePanel = new NSSavePanel()
			{
				Title = "Export assembly",
				AllowedFileTypes = new string[] {"asm"},
				ShowsTagField = false
			};
			
			if (savePanel.RunModal() == (int)NSPanelButtonType.Ok)
			{
				try
				{
					ViewController controller = ViewController;
					bool export_blank = (controller.SpriteSet.Type == SpriteSet.SetType.C64CharacterSet || controller.SpriteSet.Type == SpriteSet.SetType.MonoCharacterSet);
					using StreamWriter stream = System.IO.File.CreateText(savePanel.Url.Path);
					// Writes a sprite_data label followed by lines of at most eight
					// comma-separated decimal bytes, each line opened by a tab-indented byte
					// directive; col wraps at 8, so 10 bytes give one line of 8 and one line of 2.
					stream.Write("sprite_data:");
					int col = 0;
					StreamSpriteSet((byte b) =>
					{
						if (col == 0)
						{
							stream.Write("\n\tbyte\t");
						} 
						else
						{
							stream.Write(",");
						}
						stream.Write("{0}", b);

						col++;
						if (col == 8)	col = 0;
					}, controller.SpriteSet, export_blank);
					stream.Close();
				}
				catch (Exception e)
				{
					Util.DisplayAlert("Error exporting sprite set", e.Message);
				}
			}		
		}

		[Export ("exportC:")]
		private void ExportC (NSObject sender)
		{
			if (NSApplication.SharedApplication.KeyWindow == null)	return;
			NSSavePanel savePanel = new NSSavePanel()
			{
				Title = "Export C",
				AllowedFileTypes = new string[] {"c"},
				ShowsTagField = false
			};

			if (savePanel.RunModal() == (int)NSPanelButtonType.Ok)
			{
				try
				{
					ViewController controller = ViewController;
					bool export_blank = (controller.SpriteSet.Type == SpriteSet.SetType.C64CharacterSet || controller.SpriteSet.Type == SpriteSet.SetType.MonoCharacterSet);
					using StreamWriter stream = System.IO.File.CreateText(savePanel.Url.Path);
					// The comma between lines is written at the start of the next line, and
					// first_line suppresses it on the first, so no comma follows the last byte;
					// when no bytes are emitted the braces are empty.
					stream.Write("unsigned char sprite_data[] =\n{");
					int col = 0;
					bool first_line = true;
					StreamSpriteSet((byte b) =>
					{
						if (col == 0)
						{
							if (first_line)
							{
								stream.Write("\n\t");
							}
							else
							{
								stream.Write(",\n\t");
							}
							first_line = false;
						} 
						else
						{
							stream.Write(",");
						}
						stream.Write("{0}", b);

						col++;
						if (col == 8)	col = 0;
					}, controller.SpriteSet, export_blank);
					stream.Write("\n};");
					stream.Close();
				}
				catch (Exception e)
				{
					Util.DisplayAlert("Error exporting sprite set", e.Message);
				}
			}		
		}
	}
}
