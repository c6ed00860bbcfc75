using AppKit;
using Foundation;

namespace SpriteEd
{
	public partial class ViewController
	{
		private void ReleaseDesignerOutlets ()
		{
			if (m_CodeLabel != null) {
				m_CodeLabel.Dispose ();
				m_CodeLabel = null;
			}

			if (m_ColourNumber != null) {
				m_ColourNumber.Dispose ();
				m_ColourNumber = null;
			}

			if (m_ColourStepper != null) {
				m_ColourStepper.Dispose ();
				m_ColourStepper = null;
			}

			if (m_ColourWell != null) {
				m_ColourWell.Dispose ();
				m_ColourWell = null;
			}

			if (m_SpriteEdit != null) {
				m_SpriteEdit.Dispose ();
				m_SpriteEdit = null;
			}

			if (m_SpriteNumber != null) {
				m_SpriteNumber.Dispose ();
				m_SpriteNumber = null;
			}
			
			if (m_SpriteStepper != null) {
				m_SpriteStepper.Dispose ();
				m_SpriteStepper = null;
			}
		}
	}
}
