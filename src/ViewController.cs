/*
 * Drives one sprite-set editor window. It owns the set, feeds the selected sprite and drawing
 * colour to the NSSpriteEdit view, and keeps the sprite and colour number fields in step with
 * their steppers. It tracks the document's file Url and Untitled flag, which AppDelegate uses to
 * choose between Save and SaveAs, and marks the window edited whenever the editor raises
 * SpriteEdited. Assigning SpriteSet resets every control, so loading and reverting both go through
 * it.
 */
using System;
using System.IO;
using Foundation;
using AppKit;

namespace SpriteEd
{
	[Register ("ViewController")]
	public partial class ViewController : NSViewController
	{
		// Variables
		static int m_UntitledNumber = 1;

		// Outlets
		[Outlet] private NSTextField m_CodeLabel { get; set; }
		[Outlet] private NSTextField m_ColourNumber { get; set; }
		[Outlet] private NSStepper m_ColourStepper { get; set; }
		[Outlet] private NSColorWell m_ColourWell { get; set; }
		[Outlet] private NSSpriteEdit m_SpriteEdit { get; set; }
		[Outlet] private NSTextField m_SpriteNumber { get; set; }
		[Outlet] private NSStepper m_SpriteStepper { get; set; }

		// Properties
		private SpriteSet m_SpriteSet;
		/// <summary>
		/// Replacing the set resets the colour to index 1 and the sprite to 0 and caps the colour
		/// stepper at palette size minus one. It then calls both stepper handlers so the number
		/// fields, colour well, code label and displayed sprite match the new set.
		/// </summary>
		public SpriteSet SpriteSet
		{
			get { return m_SpriteSet; }
			set
			{
				m_SpriteSet = value;
				// Reset UI elements
				m_ColourStepper.IntValue = 1;
				m_SpriteStepper.IntValue = 0;
				m_ColourStepper.MaxValue = m_SpriteSet.Palette.Size - 1;
				m_SpriteEdit.Palette = m_SpriteSet.Palette;
				m_SpriteEdit.DoubleWidth = m_SpriteSet.DoubleWidth;
				m_SpriteEdit.DoubleHeight = m_SpriteSet.DoubleHeight;
				// This reads the sprite number field before it is reset; OnSpriteStepper below
				// then replaces the shown sprite with index 0.
				m_SpriteEdit.Sprite = m_SpriteSet[(byte)m_SpriteNumber.IntValue];
				m_SpriteEdit.Mode = NSSpriteEdit.DrawingMode.Point;
				OnSpriteStepper(m_SpriteStepper);
				OnColourStepper(m_ColourStepper);
			}
		}

		private NSUrl m_Url;
		/// <summary>
		/// Setting Url needs the view to be in a window, since it writes the path into the window
		/// title; it also clears Untitled.
		/// </summary>
		public NSUrl Url
		{
			get
			{
				return m_Url;
			}
			set
			{
				m_Url = value;
				this.View.Window.Title = m_Url.Path;
				Untitled = false;
			}
		}

		public bool Untitled {get; set;}

		public override NSObject RepresentedObject
		{
			get
			{
				return base.RepresentedObject;
			}
			set
			{
				base.RepresentedObject = value;
			}
		}

		// Constructors
		public ViewController (IntPtr handle) : base (handle)
		{
		}

		// Methods
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad();

			// New documents start as a C64CharacterSet with a two-entry palette, black at 0 and
			// white at 1.
			Palette palette = new Palette(2);
			palette[0] = new Colour(0, 0, 0);
			palette[1] = new Colour(255, 255, 255);

			Untitled = true;
			SpriteSet = new SpriteSet(SpriteSet.SetType.C64CharacterSet, 8, 8, palette, false, false, CodePoints.C64);
			// Edits reported by the view mark the window as having unsaved changes.
			m_SpriteEdit.SpriteEdited += SpriteEdited;
		}

		public override void ViewDidAppear ()
		{
			base.ViewDidAppear();

			this.View.Window.Delegate = new NSSpriteEditWindowDelegate(this.View.Window);

			if (Untitled)
			{
				// m_UntitledNumber is static, so numbering is shared across all windows: the first
				// untitled window gets 'Untitled', the next 'Untitled 2', then 'Untitled 3'.
				if (m_UntitledNumber == 1)
				{
					this.View.Window.Title = "Untitled";
					m_UntitledNumber++;
				}
				else
				{
					this.View.Window.Title = string.Format("Untitled {0}", m_UntitledNumber++);
				}
			}
		}

		public Sprite CutOrCopy (bool cut)
		{
			// The returned sprite is built before any pixels are cleared, so a cut still returns
			// the original pixels.
			Sprite copy = new Sprite(m_SpriteEdit.Sprite);
			if (cut)
			{
				// The undo step is recorded before the pixels are zeroed so that undo can restore
				// them.
				m_SpriteEdit.SaveUndo("cut");
				for (uint x = 0; x < m_SpriteEdit.Sprite.Width; x++)
				{
					for (uint y = 0; y < m_SpriteEdit.Sprite.Height; y++)
					{
						m_SpriteEdit.Sprite[x, y] = 0;
					}
				}
				m_SpriteEdit.NeedsDisplay = true;
			}
			return copy;
		}

		public void Paste (Sprite paste)
		{
			// Only the overlapping area is copied; pasting an 8×8 sprite into a 16×8 one fills the
			// left 8 columns and leaves the rest unchanged.
			uint x_end = Math.Min(paste.Width, m_SpriteEdit.Sprite.Width);
			uint y_end = Math.Min(paste.Height, m_SpriteEdit.Sprite.Height);
			m_SpriteEdit.SaveUndo("paste");
			for (uint x = 0; x < x_end; x++)
			{
				for (uint y = 0; y < y_end; y++)
				{
					m_SpriteEdit.Sprite[x, y] = paste[x, y];
				}
			}
			m_SpriteEdit.NeedsDisplay = true;
		}

		public bool SaveAs ()
		{
			bool saved = false;
			NSSavePanel savePanel = new NSSavePanel()
			{
				Title = "Save Sprite Set",
				AllowedFileTypes = new string[] {"sprset"},
				ShowsTagField = false
			};

			// Cancelling the panel returns false without touching the file or the edited flag.
			if (savePanel.RunModal() == (int)NSPanelButtonType.Ok)
			{
				Url = savePanel.Url;
				try
				{
					using FileStream stream = System.IO.File.Create(Url.Path);
					SpriteSet.Save(stream);
					stream.Close();
					saved = true;
				}
				catch (Exception e)
				{
					Util.DisplayAlert("Error saving sprite set", e.Message);
				}
			}

			if (saved)	this.View.Window.DocumentEdited = false;
			return saved;
		}

		public bool Save ()
		{
			bool saved = false;
			try
			{
				// With no Url, Save writes nothing and returns false; callers send untitled
				// documents to SaveAs instead.
				if (Url != null)
				{
					using FileStream stream = System.IO.File.Create(Url.Path);
					SpriteSet.Save(stream);
					stream.Close();
					saved = true;
				}
			}
			catch (Exception e)
			{
				Util.DisplayAlert("Error saving sprite set", e.Message);
			}

			if (saved)	this.View.Window.DocumentEdited = false;
			return saved;
		}

		// Setters
		private void SpriteEdited (object o, EventArgs e)
		{
			// AppDelegate's quit check reads this flag.
			this.View.Window.DocumentEdited = true;
		}
	
		// Actions
		[Action("OnColourNumber:")]
		private void OnColourNumber (NSObject sender)
		{
			// Note: This imposes colour number range in terms of code (i.e. independent of storyboard setting).
			m_ColourNumber.IntValue = Math.Max(0, Math.Min((int)m_ColourStepper.MaxValue, m_ColourNumber.IntValue));
			// The stepper takes the clamped value and its handler runs, so the colour well and
			// editor colour follow typed input.
			m_ColourStepper.IntValue = m_ColourNumber.IntValue;
			OnColourStepper(m_ColourStepper);
		}

		[Action("OnColourStepper:")]
		private void OnColourStepper (NSObject sender)
		{
			NSStepper stepper = sender as NSStepper;
			if (stepper != null)
			{
				m_ColourNumber.IntValue = stepper.IntValue;
				m_SpriteEdit.Colour = (uint)stepper.IntValue;

				// The well shows the palette entry for the chosen index.
				NSColor colour = Util.ColourNS(m_SpriteSet.Palette[(uint)stepper.IntValue]);
				m_ColourWell.Color = colour;
				colour.Dispose();
			}
		}

		[Action("OnColourWell:")]
		private void OnColourWell (NSObject sender)
		{
			// Writes the picked colour into the palette entry for the current index and redraws so
			// the sprite reflects it.
			m_SpriteSet.Palette[(uint)m_ColourStepper.IntValue] = Util.ColourNS(m_ColourWell.Color);
			m_SpriteEdit.NeedsDisplay = true;
		}

		[Action("OnDrawingMode:")]
		private void OnDrawingMode (NSObject sender)
		{
			NSPopUpButton button = sender as NSPopUpButton;
			// Popup item tags must equal DrawingMode values, because the tag is cast directly.
			if (button != null) m_SpriteEdit.Mode = (NSSpriteEdit.DrawingMode)(int)button.SelectedTag;
		}

		[Action("OnSpriteNumber:")]
		private void OnSpriteNumber (NSObject sender)
		{
			// Clamped to 0–255, the range of the byte index used to fetch a sprite.
			m_SpriteNumber.IntValue = Math.Max(0, Math.Min(255, m_SpriteNumber.IntValue));
			m_SpriteStepper.IntValue = m_SpriteNumber.IntValue;
			OnSpriteStepper(m_SpriteStepper);
		}

		[Action("OnSpriteStepper:")]
		private void OnSpriteStepper (NSObject sender)
		{
			NSStepper stepper = sender as NSStepper;
			if (stepper != null)
			{
				m_SpriteNumber.IntValue = stepper.IntValue;
				m_SpriteEdit.Sprite = m_SpriteSet[(byte)stepper.IntValue];
				// The code label shows this index's entry from CodeSet, or is cleared when the
				// index has none.
				if (m_SpriteSet.CodeSet.ContainsKey(stepper.IntValue))
				{
					m_CodeLabel.StringValue = m_SpriteSet.CodeSet[stepper.IntValue];
				}
				else
				{
					m_CodeLabel.StringValue = string.Empty;
				}
			}
		}
	}
}
