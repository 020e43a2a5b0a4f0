/*
 * Watches a presentation in a running PowerPoint instance and raises AfterSaveAsEvent when it is
 * saved under a new path. Before each save the current full name is recorded, and after the save
 * it is compared with the new name. The name of the last deactivated presentation window is kept
 * for when the presentation can no longer be read. Cleanup detaches all three handlers.
 */
using System;
using GalsaRio.Log;
using Microsoft.Office.Interop.PowerPoint;


namespace DorviVio.Windows.Explorer.Helpers.FileOpen
{
    public class PowerPointSaveHandler
    {
        private string _preserveFilename;
        private Application _application;

        public string ClosedFilename { get; private set; }

        public event Action<string> AfterSaveAsEvent;

        /// <summary>
        /// Follows the saves of the presentation fullName in PowerPoint until Cleanup: a save under
        /// another name raises AfterSaveAsEvent with the new name.
        /// </summary>
        public PowerPointSaveHandler(Application application, string fullName)
        {
            _application = application;
            _preserveFilename = fullName;

            _application.PresentationBeforeSave += PowerPoint_DocumentBeforeSave;
            _application.PresentationSave += PowerPoint_DocumentSave;
            _application.WindowDeactivate += PowerPoint_WindowDeactivate;
        }

        public void Cleanup()
        {
            var app = _application;
            if (app != null)
            {
                app.PresentationBeforeSave -= PowerPoint_DocumentBeforeSave;
                app.PresentationSave -= PowerPoint_DocumentSave;
                app.WindowDeactivate -= PowerPoint_WindowDeactivate;
            }
            _application = null;
        }

        private void PowerPoint_DocumentBeforeSave(Presentation pres, ref bool cancel)
        {
            // Fires for any presentation in this PowerPoint instance, so the stored name is
            // whichever one is about to be saved.
            _preserveFilename = pres.FullName;
        }

        /// <summary>
        /// There is no Save As flag here, so every save is checked; a plain save leaves the name
        /// unchanged and raises nothing.
        /// </summary>
        private void PowerPoint_DocumentSave(Presentation presentation)
        {
            try
            {
                var filename = presentation.FullName;

                if (!_preserveFilename.Equals(filename))
                {
                    // Saved is a tri-state value; only msoTrue counts, and any other state raises
                    // nothing.
                    if (presentation.Saved == Microsoft.Office.Core.MsoTriState.msoTrue)
                    {
                        AfterSaveAsEvent?.Invoke(filename);
                        _preserveFilename = filename;
                    }
                }
            }
            catch (Exception x)
            {
                Logger.Warn(x);
                // If reading the presentation throws, the name recorded at the last window
                // deactivation is used when present; otherwise the stored name makes the check
                // below false.
                var filename = string.IsNullOrEmpty(ClosedFilename) ? _preserveFilename : ClosedFilename;

                if (!_preserveFilename.Equals(filename))
                {
                    AfterSaveAsEvent?.Invoke(filename);
                    // Storing the new name keeps a later plain save under it from raising the
                    // event again.
                    _preserveFilename = filename;
                }
            }
        }

        private void PowerPoint_WindowDeactivate(Presentation presentation, DocumentWindow window)
        {
            ClosedFilename = presentation.FullName;
            Logger.Debug("ClosedFilename: " + ClosedFilename);
        }
    }
}
