/*
 * Drives a dialog for choosing the settings of a new sprite set: its type, pixel width and height,
 * a colour palette, double-width and double-height flags and a code-point mapping. Controls report
 * through action methods that write into two pieces of shared state, the working palette and the
 * chosen set type, and copy stepper values into their text fields. Picking a type applies a preset
 * size, palette and flags, while palette size changes and the preset button rebuild or refill the
 * palette. Each palette change ends with OnPaletteStepper, so the colour well shows the selected
 * entry. OK closes the dialog, opens the main window from the storyboard and hands it a SpriteSet
 * built from the current state.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace SpriteEd
{
	/// <summary>
	/// Registered under this name so the storyboard can create it, which is why the only
	/// constructor is the native-handle one.
	/// </summary>
	[Register("SpriteSetController")]
	public class SpriteSetController : NSViewController
	{
		/// <summary>
		/// Working palette shared by every handler. Size changes and the mono, colour and 256-entry
		/// presets replace it with a new instance, while the colour well and the 16-entry preset
		/// edit it in place. OnOK passes this same reference to the new SpriteSet.
		/// </summary>
		private Palette m_palette;
		/// <summary>
		/// Holds the enum's default value until OnSetType first runs, and OnOK uses whatever it
		/// holds at that moment.
		/// </summary>
		private SpriteSet.SetType m_type;

		#region Constructors

		// Called when created from unmanaged code
		public SpriteSetController(IntPtr handle) : base(handle)
		{
		}

		#endregion

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// The text fields start out matching whatever values the steppers were given in the
			// storyboard.
			this.m_Width.IntValue = this.m_WidthStepper.IntValue;
			this.m_Height.IntValue = this.m_HeightStepper.IntValue;

			//these MUST match the ones in OnSetType()
			m_palette = new Palette(2);
			// Together with the next line, this produces the same two-entry palette as
			// SetMonoPalette, so the dialog opens as if the mono preset had been chosen.
			m_palette[0] = new Colour();
			m_palette[1] = new Colour(255, 255, 255);

			// Caps the stepper at the last valid index, e.g. 1 for a two-entry palette, so
			// OnPaletteStepper and OnColourWell never index past the end.
			m_PaletteStepper.MaxValue = m_palette.Size - 1;
			// Called directly because setting stepper properties in code does not send its action,
			// and the colour well must show entry 0's colour from the start.
			OnPaletteStepper(m_PaletteStepper);
		}

		/// <summary>
		/// Passes straight through to the base class, and the controller keeps no other state tied
		/// to it.
		/// </summary>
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

		/// <summary>
		/// Sets both steppers and then calls their handlers by hand. Assigning a control's value in
		/// code does not fire its action, so without these calls the width and height text fields
		/// would keep showing the old numbers.
		/// </summary>
		private void SetSize(int width, int height)
		{
			this.m_WidthStepper.IntValue = width;
			this.m_HeightStepper.IntValue = height;
			OnWidthStepper(this.m_WidthStepper);
			OnHeightStepper(this.m_HeightStepper);
		}

		/// <summary>
		/// Replaces the palette with the two-entry preset. It then re-syncs the size popup, stepper
		/// range and colour well, in that order, so the stepper's maximum is in place before the
		/// well reads an entry.
		/// </summary>
		private void SetMonoPalette()
		{
			m_palette = new Palette(2);
			m_palette[0] = new Colour();
			m_palette[1] = new Colour(255, 255, 255);

			// Size-popup items carry the palette size as their tag, as OnPaletteSize relies on, so
			// selecting by tag keeps the popup in step with the new palette.
			m_PaletteSize.SelectItemWithTag(m_palette.Size);
			m_PaletteStepper.MaxValue = m_palette.Size - 1;
			OnPaletteStepper(m_PaletteStepper);
		}

		/// <summary>
		/// Same pattern as SetMonoPalette, but with a four-entry preset. Entry 0 comes from the
		/// parameterless Colour constructor, as in the mono preset.
		/// </summary>
		private void SetColourPalette()
		{
			m_palette = new Palette(4);
			m_palette[0] = new Colour();
			m_palette[1] = new Colour(255, 0, 0);
			m_palette[2] = new Colour(0, 0, 255);
			m_palette[3] = new Colour(255, 255, 255);

			m_PaletteSize.SelectItemWithTag(m_palette.Size);
			m_PaletteStepper.MaxValue = m_palette.Size - 1;
			OnPaletteStepper(m_PaletteStepper);
		}

		/// <summary>
		/// Builds a 256-entry palette from a fixed table of RGB values, one per index. The popup,
		/// stepper and colour well are then re-synced the same way as for the smaller presets.
		/// </summary>
		private void SetSpecNextPalette()
		{
			m_palette = new Palette(256);
			m_palette[0] = new Colour(0, 0, 0);
			m_palette[1] = new Colour(85, 0, 0);
			m_palette[2] = new Colour(170, 0, 0);
			m_palette[3] = new Colour(255, 0, 0);
			m_palette[4] = new Colour(0, 36, 0);
			m_palette[5] = new Colour(85, 36, 0);
			m_palette[6] = new Colour(170, 36, 0);
			m_palette[7] = new Colour(255, 36, 0);
			m_palette[8] = new Colour(0, 72, 0);
			m_palette[9] = new Colour(85, 72, 0);
			m_palette[10] = new Colour(170, 72, 0);
			m_palette[11] = new Colour(255, 72, 0);
			m_palette[12] = new Colour(0, 108, 0);
			m_palette[13] = new Colour(85, 108, 0);
			m_palette[14] = new Colour(170, 108, 0);
			m_palette[15] = new Colour(255, 108, 0);
			m_palette[16] = new Colour(0, 144, 0);
			m_palette[17] = new Colour(85, 144, 0);
			m_palette[18] = new Colour(170, 144, 0);
			m_palette[19] = new Colour(255, 144, 0);
			m_palette[20] = new Colour(0, 180, 0);
			m_palette[21] = new Colour(85, 180, 0);
			m_palette[22] = new Colour(170, 180, 0);
			m_palette[23] = new Colour(255, 180, 0);
			m_palette[24] = new Colour(0, 216, 0);
			m_palette[25] = new Colour(85, 216, 0);
			m_palette[26] = new Colour(170, 216, 0);
			m_palette[27] = new Colour(255, 216, 0);
			m_palette[28] = new Colour(0, 252, 0);
			m_palette[29] = new Colour(85, 252, 0);
			m_palette[30] = new Colour(170, 252, 0);
			m_palette[31] = new Colour(255, 252, 0);
			m_palette[32] = new Colour(0, 0, 36);
			m_palette[33] = new Colour(85, 0, 36);
			m_palette[34] = new Colour(170, 0, 36);
			m_palette[35] = new Colour(255, 0, 36);
			m_palette[36] = new Colour(0, 36, 36);
			m_palette[37] = new Colour(85, 36, 36);
			m_palette[38] = new Colour(170, 36, 36);
			m_palette[39] = new Colour(255, 36, 36);
			m_palette[40] = new Colour(0, 72, 36);
			m_palette[41] = new Colour(85, 72, 36);
			m_palette[42] = new Colour(170, 72, 36);
			m_palette[43] = new Colour(255, 72, 36);
			m_palette[44] = new Colour(0, 108, 36);
			m_palette[45] = new Colour(85, 108, 36);
			m_palette[46] = new Colour(170, 108, 36);
			m_palette[47] = new Colour(255, 108, 36);
			m_palette[48] = new Colour(0, 144, 36);
			m_palette[49] = new Colour(85, 144, 36);
			m_palette[50] = new Colour(170, 144, 36);
			m_palette[51] = new Colour(255, 144, 36);
			m_palette[52] = new Colour(0, 180, 36);
			m_palette[53] = new Colour(85, 180, 36);
			m_palette[54] = new Colour(170, 180, 36);
			m_palette[55] = new Colour(255, 180, 36);
			m_palette[56] = new Colour(0, 216, 36);
			m_palette[57] = new Colour(85, 216, 36);
			m_palette[58] = new Colour(170, 216, 36);
			m_palette[59] = new Colour(255, 216, 36);
			m_palette[60] = new Colour(0, 252, 36);
			m_palette[61] = new Colour(85, 252, 36);
			m_palette[62] = new Colour(170, 252, 36);
			m_palette[63] = new Colour(255, 252, 36);
			m_palette[64] = new Colour(0, 0, 72);
			m_palette[65] = new Colour(85, 0, 72);
			m_palette[66] = new Colour(170, 0, 72);
			m_palette[67] = new Colour(255, 0, 72);
			m_palette[68] = new Colour(0, 36, 72);
			m_palette[69] = new Colour(85, 36, 72);
			m_palette[70] = new Colour(170, 36, 72);
			m_palette[71] = new Colour(255, 36, 72);
			m_palette[72] = new Colour(0, 72, 72);
			m_palette[73] = new Colour(85, 72, 72);
			m_palette[74] = new Colour(170, 72, 72);
			m_palette[75] = new Colour(255, 72, 72);
			m_palette[76] = new Colour(0, 108, 72);
			m_palette[77] = new Colour(85, 108, 72);
			m_palette[78] = new Colour(170, 108, 72);
			m_palette[79] = new Colour(255, 108, 72);
			m_palette[80] = new Colour(0, 144, 72);
			m_palette[81] = new Colour(85, 144, 72);
			m_palette[82] = new Colour(170, 144, 72);
			m_palette[83] = new Colour(255, 144, 72);
			m_palette[84] = new Colour(0, 180, 72);
			m_palette[85] = new Colour(85, 180, 72);
			m_palette[86] = new Colour(170, 180, 72);
			m_palette[87] = new Colour(255, 180, 72);
			m_palette[88] = new Colour(0, 216, 72);
			m_palette[89] = new Colour(85, 216, 72);
			m_palette[90] = new Colour(170, 216, 72);
			m_palette[91] = new Colour(255, 216, 72);
			m_palette[92] = new Colour(0, 252, 72);
			m_palette[93] = new Colour(85, 252, 72);
			m_palette[94] = new Colour(170, 252, 72);
			m_palette[95] = new Colour(255, 252, 72);
			m_palette[96] = new Colour(0, 0, 108);
			m_palette[97] = new Colour(85, 0, 108);
			m_palette[98] = new Colour(170, 0, 108);
			m_palette[99] = new Colour(255, 0, 108);
			m_palette[100] = new Colour(0, 36, 108);
			m_palette[101] = new Colour(85, 36, 108);
			m_palette[102] = new Colour(170, 36, 108);
			m_palette[103] = new Colour(255, 36, 108);
			m_palette[104] = new Colour(0, 72, 108);
			m_palette[105] = new Colour(85, 72, 108);
			m_palette[106] = new Colour(170, 72, 108);
			m_palette[107] = new Colour(255, 72, 108);
			m_palette[108] = new Colour(0, 108, 108);
			m_palette[109] = new Colour(85, 108, 108);
			m_palette[110] = new Colour(170, 108, 108);
			m_palette[111] = new Colour(255, 108, 108);
			m_palette[112] = new Colour(0, 144, 108);
			m_palette[113] = new Colour(85, 144, 108);
			m_palette[114] = new Colour(170, 144, 108);
			m_palette[115] = new Colour(255, 144, 108);
			m_palette[116] = new Colour(0, 180, 108);
			m_palette[117] = new Colour(85, 180, 108);
			m_palette[118] = new Colour(170, 180, 108);
			m_palette[119] = new Colour(255, 180, 108);
			m_palette[120] = new Colour(0, 216, 108);
			m_palette[121] = new Colour(85, 216, 108);
			m_palette[122] = new Colour(170, 216, 108);
			m_palette[123] = new Colour(255, 216, 108);
			m_palette[124] = new Colour(0, 252, 108);
			m_palette[125] = new Colour(85, 252, 108);
			m_palette[126] = new Colour(170, 252, 108);
			m_palette[127] = new Colour(255, 252, 108);
			m_palette[128] = new Colour(0, 0, 144);
			m_palette[129] = new Colour(85, 0, 144);
			m_palette[130] = new Colour(170, 0, 144);
			m_palette[131] = new Colour(255, 0, 144);
			m_palette[132] = new Colour(0, 36, 144);
			m_palette[133] = new Colour(85, 36, 144);
			m_palette[134] = new Colour(170, 36, 144);
			m_palette[135] = new Colour(255, 36, 144);
			m_palette[136] = new Colour(0, 72, 144);
			m_palette[137] = new Colour(85, 72, 144);
			m_palette[138] = new Colour(170, 72, 144);
			m_palette[139] = new Colour(255, 72, 144);
			m_palette[140] = new Colour(0, 108, 144);
			m_palette[141] = new Colour(85, 108, 144);
			m_palette[142] = new Colour(170, 108, 144);
			m_palette[143] = new Colour(255, 108, 144);
			m_palette[144] = new Colour(0, 144, 144);
			m_palette[145] = new Colour(85, 144, 144);
			m_palette[146] = new Colour(170, 144, 144);
			m_palette[147] = new Colour(255, 144, 144);
			m_palette[148] = new Colour(0, 180, 144);
			m_palette[149] = new Colour(85, 180, 144);
			m_palette[150] = new Colour(170, 180, 144);
			m_palette[151] = new Colour(255, 180, 144);
			m_palette[152] = new Colour(0, 216, 144);
			m_palette[153] = new Colour(85, 216, 144);
			m_palette[154] = new Colour(170, 216, 144);
			m_palette[155] = new Colour(255, 216, 144);
			m_palette[156] = new Colour(0, 252, 144);
			m_palette[157] = new Colour(85, 252, 144);
			m_palette[158] = new Colour(170, 252, 144);
			m_palette[159] = new Colour(255, 252, 144);
			m_palette[160] = new Colour(0, 0, 180);
			m_palette[161] = new Colour(85, 0, 180);
			m_palette[162] = new Colour(170, 0, 180);
			m_palette[163] = new Colour(255, 0, 180);
			m_palette[164] = new Colour(0, 36, 180);
			m_palette[165] = new Colour(85, 36, 180);
			m_palette[166] = new Colour(170, 36, 180);
			m_palette[167] = new Colour(255, 36, 180);
			m_palette[168] = new Colour(0, 72, 180);
			m_palette[169] = new Colour(85, 72, 180);
			m_palette[170] = new Colour(170, 72, 180);
			m_palette[171] = new Colour(255, 72, 180);
			m_palette[172] = new Colour(0, 108, 180);
			m_palette[173] = new Colour(85, 108, 180);
			m_palette[174] = new Colour(170, 108, 180);
			m_palette[175] = new Colour(255, 108, 180);
			m_palette[176] = new Colour(0, 144, 180);
			m_palette[177] = new Colour(85, 144, 180);
			m_palette[178] = new Colour(170, 144, 180);
			m_palette[179] = new Colour(255, 144, 180);
			m_palette[180] = new Colour(0, 180, 180);
			m_palette[181] = new Colour(85, 180, 180);
			m_palette[182] = new Colour(170, 180, 180);
			m_palette[183] = new Colour(255, 180, 180);
			m_palette[184] = new Colour(0, 216, 180);
			m_palette[185] = new Colour(85, 216, 180);
			m_palette[186] = new Colour(170, 216, 180);
			m_palette[187] = new Colour(255, 216, 180);
			m_palette[188] = new Colour(0, 252, 180);
			m_palette[189] = new Colour(85, 252, 180);
			m_palette[190] = new Colour(170, 252, 180);
			m_palette[191] = new Colour(255, 252, 180);
			m_palette[192] = new Colour(0, 0, 216);
			m_palette[193] = new Colour(85, 0, 216);
			m_palette[194] = new Colour(170, 0, 216);
			m_palette[195] = new Colour(255, 0, 216);
			m_palette[196] = new Colour(0, 36, 216);
			m_palette[197] = new Colour(85, 36, 216);
			m_palette[198] = new Colour(170, 36, 216);
			m_palette[199] = new Colour(255, 36, 216);
			m_palette[200] = new Colour(0, 72, 216);
			m_palette[201] = new Colour(85, 72, 216);
			m_palette[202] = new Colour(170, 72, 216);
			m_palette[203] = new Colour(255, 72, 216);
			m_palette[204] = new Colour(0, 108, 216);
			m_palette[205] = new Colour(85, 108, 216);
			m_palette[206] = new Colour(170, 108, 216);
			m_palette[207] = new Colour(255, 108, 216);
			m_palette[208] = new Colour(0, 144, 216);
			m_palette[209] = new Colour(85, 144, 216);
			m_palette[210] = new Colour(170, 144, 216);
			m_palette[211] = new Colour(255, 144, 216);
			m_palette[212] = new Colour(0, 180, 216);
			m_palette[213] = new Colour(85, 180, 216);
			m_palette[214] = new Colour(170, 180, 216);
			m_palette[215] = new Colour(255, 180, 216);
			m_palette[216] = new Colour(0, 216, 216);
			m_palette[217] = new Colour(85, 216, 216);
			m_palette[218] = new Colour(170, 216, 216);
			m_palette[219] = new Colour(255, 216, 216);
			m_palette[220] = new Colour(0, 252, 216);
			m_palette[221] = new Colour(85, 252, 216);
			m_palette[222] = new Colour(170, 252, 216);
			m_palette[223] = new Colour(255, 252, 216);
			m_palette[224] = new Colour(0, 0, 252);
			m_palette[225] = new Colour(85, 0, 252);
			m_palette[226] = new Colour(170, 0, 252);
			m_palette[227] = new Colour(255, 0, 255);
			m_palette[228] = new Colour(0, 36, 252);
			m_palette[229] = new Colour(85, 36, 252);
			m_palette[230] = new Colour(170, 36, 252);
			m_palette[231] = new Colour(255, 36, 252);
			m_palette[232] = new Colour(0, 72, 252);
			m_palette[233] = new Colour(85, 72, 252);
			m_palette[234] = new Colour(170, 72, 252);
			m_palette[235] = new Colour(255, 72, 252);
			m_palette[236] = new Colour(0, 108, 252);
			m_palette[237] = new Colour(85, 108, 252);
			m_palette[238] = new Colour(170, 108, 252);
			m_palette[239] = new Colour(255, 108, 252);
			m_palette[240] = new Colour(0, 144, 252);
			m_palette[241] = new Colour(85, 144, 252);
			m_palette[242] = new Colour(170, 144, 252);
			m_palette[243] = new Colour(255, 144, 252);
			m_palette[244] = new Colour(0, 180, 252);
			m_palette[245] = new Colour(85, 180, 252);
			m_palette[246] = new Colour(170, 180, 252);
			m_palette[247] = new Colour(255, 180, 252);
			m_palette[248] = new Colour(0, 216, 252);
			m_palette[249] = new Colour(85, 216, 252);
			m_palette[250] = new Colour(170, 216, 252);
			m_palette[251] = new Colour(255, 216, 252);
			m_palette[252] = new Colour(0, 252, 252);
			m_palette[253] = new Colour(85, 252, 252);
			m_palette[254] = new Colour(170, 252, 252);
			m_palette[255] = new Colour(255, 255, 255);

			// Selects the popup item tagged 256, and the stepper range becomes 0 to 255.
			m_PaletteSize.SelectItemWithTag(m_palette.Size);
			m_PaletteStepper.MaxValue = m_palette.Size - 1;
			OnPaletteStepper(m_PaletteStepper);
		}

		#region Outlets

		/// <summary>
		/// Item index 1 must carry tag 1: OnSetType selects by index, while OnOK reads the tag to
		/// choose C64 over Ascii.
		/// </summary>
		[Outlet]
		private NSPopUpButton m_CodePoints { get; set; }

		[Outlet]
		private NSColorWell m_ColourWell { get; set; }

		[Outlet]
		private NSButton m_DoubleHeight { get; set; }

		[Outlet]
		private NSButton m_DoubleWidth { get; set; }

		[Outlet]
		private NSTextField m_Height { get; set; }

		[Outlet]
		private NSStepper m_HeightStepper { get; set; }

		[Outlet]
		private NSButton m_OKButton { get; set; }

		/// <summary>
		/// Its integer value is the palette index that OnColourWell writes to, and OnPaletteStepper
		/// keeps it equal to the stepper.
		/// </summary>
		[Outlet]
		private NSTextField m_PaletteNumber { get; set; }

		/// <summary>
		/// Item tags are palette entry counts, which OnPaletteSize reads directly as the new size.
		/// </summary>
		[Outlet]
		private NSPopUpButtonCell m_PaletteSize { get; set; }

		[Outlet]
		private NSStepper m_PaletteStepper { get; set; }

		[Outlet]
		private NSTextField m_Width { get; set; }

		[Outlet]
		private NSStepper m_WidthStepper { get; set; }

		#endregion

		#region Action methods

		/// <summary>
		/// Closes the dialog without creating anything, and the working palette and type are simply
		/// dropped with it.
		/// </summary>
		[Action("OnCancel:")]
		private void OnCancel(NSObject sender)
		{
			this.View.Window.Close();
		}

		/// <summary>
		/// Writes the well's colour, converted by Util.ColourNS, into the entry whose index the
		/// number field shows. The stepper's maximum keeps that index inside the palette.
		/// </summary>
		[Action("OnColourWell:")]
		private void OnColourWell(NSObject sender)
		{
			m_palette[(uint)this.m_PaletteNumber.IntValue] = Util.ColourNS(this.m_ColourWell.Color);
		}

		/// <summary>
		/// Resets the palette to the preset for its current size. Sizes 2, 4 and 256 go through the
		/// preset helpers, which build a new palette. Size 16 overwrites the existing instance
		/// entry by entry. Any other size is left untouched.
		/// </summary>
		[Action("OnCreateRGBPalette:")]
		private void OnCreateRGBPalette(NSObject sender)
		{
			switch (m_palette.Size)
			{
				case 2:
					SetMonoPalette();
					break;
				case 4:
					SetColourPalette();
					break;
				// No helper exists for this size, so the sixteen entries are assigned here on the
				// current palette object without replacing it.
				case 16:
					m_palette[0] = new Colour(0, 0, 0);
					m_palette[1] = new Colour(0, 0, 128);
					m_palette[2] = new Colour(0, 128, 0);
					m_palette[3] = new Colour(0, 128, 128);
					m_palette[4] = new Colour(128, 0, 0);
					m_palette[5] = new Colour(128, 0, 128);
					m_palette[6] = new Colour(128, 128, 0);
					m_palette[7] = new Colour(170, 170, 170);
					m_palette[8] = new Colour(85, 85, 85);
					m_palette[9] = new Colour(0, 0, 255);
					m_palette[10] = new Colour(0, 255, 0);
					m_palette[11] = new Colour(0, 255, 255);
					m_palette[12] = new Colour(255, 0, 0);
					m_palette[13] = new Colour(255, 0, 255);
					m_palette[14] = new Colour(255, 255, 0);
					m_palette[15] = new Colour(255, 255, 255);
					break;
				case 256:
					SetSpecNextPalette();
					break;

				default:
					break;
			}

			// The helpers already refresh the colour well themselves, but the 16-entry and default
			// cases rely on this call to do it.
			OnPaletteStepper(m_PaletteStepper);
		}

		[Action("OnHeightStepper:")]
		private void OnHeightStepper(NSObject sender)
		{
			// Only mirrors the stepper into the text field. OnOK later reads the field, not the
			// stepper, as the height.
			this.m_Height.IntValue = this.m_HeightStepper.IntValue;
		}

		[Action("OnOK:")]
		private void OnOK(NSObject sender)
		{
			// The dialog closes first, and the main window is then created fresh from the initial
			// controller of the "Main" storyboard.
			this.View.Window.Close();

			NSWindowController main = NSStoryboard.FromName("Main", null).InstantiateInitialController() as NSWindowController;
			// The initial controller must be an NSWindowController whose content controller is a
			// ViewController. Otherwise the as casts yield null and the member access that follows
			// throws.
			main.ShowWindow(this);

			(main.ContentViewController as ViewController).SpriteSet = new SpriteSet(
				m_type,
				(uint)m_Width.IntValue,
				(uint)m_Height.IntValue,
				m_palette,
				m_DoubleWidth.State == NSCellStateValue.On,
				m_DoubleHeight.State == NSCellStateValue.On,
				(m_CodePoints.SelectedTag == 1) ? CodePoints.C64 : CodePoints.Ascii
			);
		}

		/// <summary>
		/// Builds a palette of the size given by the chosen item's tag and copies the overlapping
		/// leading entries from the old one. For example, going from 4 to 16 keeps entries 0 to 3
		/// and sets entry 15 to (255, 255, 255). Entries 4 to 14 stay as the Palette constructor
		/// leaves them. Going from 16 to 4 keeps entries 0 to 3 and discards the rest.
		/// </summary>
		[Action("OnPaletteSize:")]
		private void OnPaletteSize(NSObject sender)
		{
			Palette oldPalette = m_palette;
			m_palette = new Palette((uint)m_PaletteSize.SelectedItem.Tag);

			for (uint i = 0; i < Math.Min(m_palette.Size, oldPalette.Size); ++i)
			{
				m_palette[i] = oldPalette[i];
			}

			// Only a growing palette gets its new last entry set to (255, 255, 255). A shrinking
			// one keeps its old entry at the new last index.
			if (m_palette.Size > oldPalette.Size)
			{
				m_palette[m_palette.Size - 1] = new Colour(255, 255, 255);
			}

			// The stepper range must shrink or grow with the palette before the refresh reads an
			// entry through the stepper's value.
			m_PaletteStepper.MaxValue = m_palette.Size - 1;
			OnPaletteStepper(m_PaletteStepper);
		}

		/// <summary>
		/// Copies the stepper into the number field and then shows that palette entry in the colour
		/// well. Every palette change in this class ends here, so the well always reflects the
		/// current palette.
		/// </summary>
		[Action("OnPaletteStepper:")]
		private void OnPaletteStepper(NSObject sender)
		{
			this.m_PaletteNumber.IntValue = this.m_PaletteStepper.IntValue;

			// The converted colour is a temporary wrapper, and the using block disposes it once
			// the well has been given it.
			using (NSColor c = Util.ColourNS(m_palette[(uint)this.m_PaletteNumber.IntValue]))
			{
				this.m_ColourWell.Color = c;
			}
		}

		/// <summary>
		/// The sender must be an NSPopUpButton whose item tags are SpriteSet.SetType values,
		/// converted through int. Each case applies a preset size, a matching palette, a code-point
		/// item and the double-size flags. Enum values without a case change only m_type.
		/// </summary>
		[Action("OnSetType:")]
		private void OnSetType(NSObject sender)
		{
			NSPopUpButton button = sender as NSPopUpButton;
			m_type = (SpriteSet.SetType)(int)button.SelectedTag;

			switch (m_type)
			{
				case SpriteSet.SetType.Mono8x8:
					SetSize(8, 8);
					SetMonoPalette();
					// Selects by item index. Index 0 here leads OnOK to choose Ascii, as long as
					// that item's tag is not 1.
					this.m_CodePoints.SelectItem(0);
					this.m_DoubleWidth.State = NSCellStateValue.Off;
					this.m_DoubleHeight.State = NSCellStateValue.Off;
					break;

				case SpriteSet.SetType.Mono16x16:
					SetSize(16, 16);
					SetMonoPalette();
					this.m_CodePoints.SelectItem(0);
					this.m_DoubleWidth.State = NSCellStateValue.Off;
					this.m_DoubleHeight.State = NSCellStateValue.Off;
					break;

				case SpriteSet.SetType.C64CharacterSet:
					SetSize(8, 8);
					SetMonoPalette();
					this.m_CodePoints.SelectItem(1);
					this.m_DoubleWidth.State = NSCellStateValue.Off;
					this.m_DoubleHeight.State = NSCellStateValue.Off;
					break;

				case SpriteSet.SetType.C64MonoSprite:
					SetSize(24, 21);
					SetMonoPalette();
					this.m_CodePoints.SelectItem(1);
					this.m_DoubleWidth.State = NSCellStateValue.Off;
					this.m_DoubleHeight.State = NSCellStateValue.Off;
					break;

				case SpriteSet.SetType.C64ColourSprite:
					// The only preset that turns on double width. It pairs the four-entry colour
					// palette with a 12 by 21 size.
					SetSize(12, 21);
					SetColourPalette();
					this.m_CodePoints.SelectItem(1);
					this.m_DoubleWidth.State = NSCellStateValue.On;
					this.m_DoubleHeight.State = NSCellStateValue.Off;
					break;

				case SpriteSet.SetType.MonoCharacterSet:
					SetSize(8, 8);
					SetMonoPalette();
					this.m_CodePoints.SelectItem(0);
					this.m_DoubleWidth.State = NSCellStateValue.Off;
					this.m_DoubleHeight.State = NSCellStateValue.Off;
					break;

				case SpriteSet.SetType.SpectrumNext256:
					SetSize(16, 16);
					// Chooses the 256-entry table, so the size popup moves to the item tagged 256.
					SetSpecNextPalette();
					this.m_CodePoints.SelectItem(0);
					this.m_DoubleWidth.State = NSCellStateValue.Off;
					this.m_DoubleHeight.State = NSCellStateValue.Off;
					break;
			}
		}

		[Action("OnWidthStepper:")]
		private void OnWidthStepper(NSObject sender)
		{
			// Width counterpart of OnHeightStepper: OnOK reads this text field, so it has to track
			// the stepper.
			this.m_Width.IntValue = this.m_WidthStepper.IntValue;
		}
		#endregion

		/// <summary>
		/// Disposes each outlet wrapper and clears the reference. The null checks mean it skips
		/// outlets that were never connected and can run more than once without disposing anything
		/// twice.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (m_CodePoints != null)
			{
				m_CodePoints.Dispose();
				m_CodePoints = null;
			}

			if (m_ColourWell != null)
			{
				m_ColourWell.Dispose();
				m_ColourWell = null;
			}

			if (m_DoubleHeight != null)
			{
				m_DoubleHeight.Dispose();
				m_DoubleHeight = null;
			}

			if (m_DoubleWidth != null)
			{
				m_DoubleWidth.Dispose();
				m_DoubleWidth = null;
			}

			if (m_Height != null)
			{
				m_Height.Dispose();
				m_Height = null;
			}

			if (m_HeightStepper != null)
			{
				m_HeightStepper.Dispose();
				m_HeightStepper = null;
			}

			if (m_OKButton != null)
			{
				m_OKButton.Dispose();
				m_OKButton = null;
			}

			if (m_PaletteNumber != null)
			{
				m_PaletteNumber.Dispose();
				m_PaletteNumber = null;
			}

			if (m_PaletteSize != null)
			{
				m_PaletteSize.Dispose();
				m_PaletteSize = null;
			}

			if (m_PaletteStepper != null)
			{
				m_PaletteStepper.Dispose();
				m_PaletteStepper = null;
			}

			if (m_Width != null)
			{
				m_Width.Dispose();
				m_Width = null;
			}

			if (m_WidthStepper != null)
			{
				m_WidthStepper.Dispose();
				m_WidthStepper = null;
			}
		}
	}
}
