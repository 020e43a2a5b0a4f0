/*
 * Watches a workbook in a running Excel instance and raises AfterSaveAsEvent when it is saved
 * under a new path. The before-save handler records the current full name, and the after-save
 * handler compares it with the name after the save. The window-deactivate handler keeps the last
 * deactivated workbook's name for when the workbook can no longer be read. Cleanup detaches all
 * three handlers from Excel.
 */
using System;
using GalsaRio.Log;
using Microsoft.Office.Interop.Excel;

namespace DorviVio.Windows.Explorer.Helpers.FileOpen
{
    public class ExcelSaveHandler
    {
        private string _preserveFilename;
        private Application _application;
        public string ClosedFilename { get; private set; }

        public event Action<string> AfterSaveAsEvent;

        /// <summary>
        /// Follows the saves of the workbook fullName in Excel until Cleanup: a save under another
        /// name raises AfterSaveAsEvent with the new name.
        /// </summary>
        public ExcelSaveHandler(Application application, string fullName)
        {
            _application = application;
            _preserveFilename = fullName;

            _application.WorkbookBeforeSave += Excel_WindowBeforeSave;
            _application.WorkbookAfterSave += Excel_DocumentAfterSave;
            _application.WindowDeactivate += Excel_WindowDeactivate;
        }

        public void Cleanup()
        {
            // Works on a local copy, so the check and the unsubscriptions use one reference; a
            // second Cleanup finds null and does nothing.
            var app = _application;
            if (app != null)
            {
                app.WorkbookBeforeSave -= Excel_WindowBeforeSave;
                app.WorkbookAfterSave -= Excel_DocumentAfterSave;
                app.WindowDeactivate -= Excel_WindowDeactivate;
            }
            _application = null;
        }

        private void Excel_WindowBeforeSave(Workbook wb, bool saveasui, ref bool cancel)
        {
            // Fires for any workbook in this Excel instance, so the stored name is whichever
            // workbook is about to be saved.
            _preserveFilename = wb.FullName;
        }

        private void Excel_DocumentAfterSave(Workbook workbook, bool saveAsUi)
        {
            // Only saves made through the Save As dialog are checked; plain saves never raise the
            // event.
            if (saveAsUi)
            {
                try
                {
                    var filename = workbook.FullName;
                    // Example: opened as C:\a.xlsx and saved as C:\b.xlsx, the names differ and,
                    // once Saved is true, the event gets C:\b.xlsx; storing that name keeps a
                    // later save as C:\b.xlsx from raising it again.
                    if (!_preserveFilename.Equals(filename))
                    {
                        if (workbook.Saved)
                        {
                            AfterSaveAsEvent?.Invoke(filename);
                            _preserveFilename = filename;
                        }
                    }
                }
                catch (Exception x)
                {
                    GalsaRio.Log.Logger.Warn(x);
                    // If the workbook can no longer be read, the name from the last window
                    // deactivation is used when one was recorded; otherwise the stored name is
                    // used and the check below raises nothing.
                    var filename = string.IsNullOrEmpty(ClosedFilename) ? _preserveFilename : ClosedFilename;
                    if (!_preserveFilename.Equals(filename))
                    {
                        AfterSaveAsEvent?.Invoke(filename);
                        _preserveFilename = filename;
                    }
                }
            }
        }

        private void Excel_WindowDeactivate(Workbook wb, Window wn)
        {
            ClosedFilename = wb.FullName;
            GalsaRio.Log.Logger.Debug("ClosedFilename: " + ClosedFilename);
        }
    }
}
