/*
 * Detects Save As in a running Word instance and raises AfterSaveAsEvent with the new document
 * path. Only the before-save event is hooked, so each save starts a thread. That thread forces
 * background saving on, waits until Word is no longer busy and the save has finished, then
 * compares the document name with the one recorded before the save. Window deactivation records
 * the last document name for documents that can no longer be read. Cleanup quits Word without
 * saving.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GalsaRio.Log;
using Microsoft.Office.Interop.Word;

namespace DorviVio.Windows.Explorer.Helpers.FileOpen
{
    public class WordSaveHandler
    {
        private bool _preserveBackgroundSave;
        private string _preserveFilename;
        private bool _preserveSaved;
        private Application _application;

        public event Action<string> AfterSaveAsEvent;

        /// <summary>
        /// Follows the document saves in Word: a save under another name (Save As) raises
        /// AfterSaveAsEvent with the new name.
        /// </summary>
        public WordSaveHandler(Application application)
        {
            _application = application;

            _application.DocumentBeforeSave += Word_DocumentBeforeSave;
            _application.WindowDeactivate += Word_WindowDeactivate;
        }

        public void Cleanup()
        {
            var app = _application;
            // Quit runs on a thread-pool task, so the caller does not wait on Word; the local copy
            // keeps the task working after the field is cleared below, and any error from Quit is
            // discarded.
            Task.Run(() => 
            {
                try
                {
                    if (app != null)
                        app.Quit(WdSaveOptions.wdDoNotSaveChanges);
                }
                catch (Exception e) { }
            });
            _application = null;
        }

        public string ClosedFilename { get; private set; }

        private void Word_DocumentBeforeSave(Document doc, ref bool saveAsUi, ref bool cancel)
        {
            // These fields are shared with the waiting thread; a second save that starts before
            // the first thread finishes replaces the values that thread compares against and
            // restores.
            _preserveFilename = doc.FullName;
            _preserveSaved = doc.Saved;
            _preserveBackgroundSave = _application.Options.BackgroundSave;
            // The waiting thread polls BackgroundSavingStatus to see when the save ends, and puts
            // the previous setting back afterwards.
            _application.Options.BackgroundSave = true;

            // saveAsUi is a ref parameter, so its value is copied before the thread captures it.
            var uiSave = saveAsUi;

            // Running the wait on its own thread lets this handler return at once, so Word can go
            // on with the save.
            Thread thread = new Thread(
                delegate()
                {
                    Handle_WaitForAfterSave(doc, uiSave);
                });
            thread.Start();
        }

        private void Handle_WaitForAfterSave(Document doc, bool uiSave)
        {
            try
            {
                //expect to busy
                if (uiSave)
                {
                    // For a dialog save, the loop polls every millisecond until IsBusy reports
                    // false.
                    while (IsBusy())
                        Thread.Sleep(1);
                }

                //wait for save finished
                while (_application.BackgroundSavingStatus > 0)
                    Thread.Sleep(1);
            }
            catch (ThreadAbortException)
            {
                // If the thread is aborted while waiting, a name change is still reported, without
                // checking Saved.
                if (uiSave && !_preserveFilename.Equals(doc.FullName))
                {
                    AfterSaveAsEvent?.Invoke(doc.FullName);
                }
            }
            catch
            {
                // Any other failure while waiting restores the BackgroundSave option and returns
                // without raising the event.
                try
                {
                    _application.Options.BackgroundSave = _preserveBackgroundSave;
                }
                catch { }
                //do nothing
                return;
            }

            try
            {
                if (uiSave && !_preserveFilename.Equals(doc.FullName))
                {
                    try
                    {
                        // Example: opened as C:\a.docx and saved through the dialog as C:\b.docx;
                        // after the wait FullName is C:\b.docx, and once Saved is true the event
                        // gets C:\b.docx.
                        if (doc.Saved)
                        {
                            AfterSaveAsEvent?.Invoke(doc.FullName);
                        }
                    }
                    catch
                    {
                        // If the document can no longer be read, the last deactivated window's
                        // name is reported instead, when it differs from the recorded name.
                        if (!_preserveFilename.Equals(ClosedFilename))
                            AfterSaveAsEvent?.Invoke(ClosedFilename);
                    }
                }
            }
            catch 
            {  
            }
            finally
            {
                try
                {
                    _application.Options.BackgroundSave = _preserveBackgroundSave;
                }
                catch { }
            }
        }
        private void Word_WindowDeactivate(Document doc, Window wn)
        {
            ClosedFilename = doc.FullName;
            Logger.Debug("ClosedFilename: " + ClosedFilename);
        }

        private bool IsBusy()
        {
            try
            {
                // Any exception while reaching Word through ActiveDocument counts as busy; a
                // normal read counts as free.
                var unused = _application.ActiveDocument.Application;
                return false;
            }
            catch
            {
                return true;
            }
        }

    }
}
