/*
 * Acts as a window delegate that gives its window one undo manager and decides whether the window
 * may close. If the window has unsaved edits, a modal alert offers Save, Delete or Cancel; saving
 * is handed to the window's content view controller, and the edited flag is cleared whenever
 * closing goes ahead.
 */
using Foundation;
using AppKit;

namespace SpriteEd
{
	public class NSSpriteEditWindowDelegate : NSWindowDelegate
	{
        #region Public Properties
        public NSUndoManager UndoManager { get; private set; }
        #endregion

        #region Private Properties
        NSWindow Window { get; set; }
        #endregion
        #region Constructors
        public NSSpriteEditWindowDelegate(NSWindow window)
        {
            // Created once here, so every undo manager request from the window returns this same
            // instance.
            UndoManager = new NSUndoManager();
            Window = window;
        }
        #endregion

        #region Override methods
        [Export("windowWillReturnUndoManager:")]
		public override NSUndoManager WillReturnUndoManager (NSWindow window)
		{
            return UndoManager;
		}

        [Export("windowShouldClose:")]
        public override bool WindowShouldClose (NSObject sender)
		{
            bool shouldClose = false;

            if (Window.DocumentEdited)
            {
                // ask to save
                var alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Critical,
                    InformativeText = "Save changes to document before closing window?",
                    MessageText = "Save Document"
                };

                alert.AddButton("Save");
                alert.AddButton("Delete");
                alert.AddButton("Cancel");

                // Buttons map to return codes in the order they were added: Save is First, Delete
                // is Second and Cancel is Third. Cancel leaves shouldClose false, so the window
                // stays open.
                switch ((long)alert.RunModal())
                {
                    case (long)NSAlertButtonReturn.First:
                        // Untitled documents go through SaveAs. Either save's result decides the
                        // close, so a false result keeps the window open.
                        if (ViewController.Untitled)
                            shouldClose = ViewController.SaveAs();
                        else
                            shouldClose = ViewController.Save();
                        break;
                    case (long)NSAlertButtonReturn.Second:
                        shouldClose = true;
                        break;
                    case (long)NSAlertButtonReturn.Third:
                        break;
                }
            }
            else
            {
                shouldClose = true;
            }

            if (shouldClose)
			    Window.DocumentEdited = false;
			return shouldClose;
		}
        #endregion

        #region Private properties
        /// <summary>
        /// Looked up on each use. The as cast yields null when the content view controller is not a
        /// ViewController.
        /// </summary>
        ViewController ViewController => 
            Window.ContentViewController as ViewController;
        #endregion
    }
}
