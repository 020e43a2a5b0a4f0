using System;
using GalsaRio.Log;
using Microsoft.Office.Interop.Excel;

namespace DorviVio.Windows.Explorer.Helpers.FileOpen
{
    /// <summary>
    /// Raises AfterSaveAsEvent when a workbook ends up saved under a different full name.
    /// </summary>
    public class ExcelSaveHandler
    {
        private string _preserveFilename;
        private Application _application;
        public string ClosedFilename { get; private set; }

        public event Action<string> AfterSaveAsEvent;

        private void Excel_WindowBeforeSave(Workbook wb, bool saveasui, ref bool cancel)
        {
            // Remembers the name before saving so the after-save step can spot a rename.
            _preserveFilename = wb.FullName;
        }

        private void Excel_DocumentAfterSave(Workbook workbook, bool saveAsUi)
        {
            // Only saves that went through the Save As dialog can change the name.
            if (saveAsUi)
            {
                try
                {
                    var filename = workbook.FullName;
                    if (!_preserveFilename.Equals(filename))
                    {
                        // Fires only once the workbook reports itself saved, skipping cancelled or
                        // failed saves.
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
                    // If the workbook can no longer be read, falls back to the name recorded on
                    // deactivation, or the old name when none was recorded, which raises nothing.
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
            // Recorded so the save handlers still have a name after the workbook object fails.
            ClosedFilename = wb.FullName;
            GalsaRio.Log.Logger.Debug("ClosedFilename: " + ClosedFilename);
        }
    }
}
