/*
 * Holds an Outlook application and the starting file name; no Outlook events are hooked here, so
 * Cleanup only drops the application reference.
 */
using GalsaRio.Log;
using Microsoft.Office.Interop.Outlook;


namespace DorviVio.Windows.Explorer.Helpers.FileOpen
{
    public class OutlookSaveHandler
    {
        private string _preserveFilename;
        private Application _application;
        public string ClosedFilename { get; private set; } = string.Empty;


        public OutlookSaveHandler(Application application, string fullName)
        {
            _application = application;
            _preserveFilename = fullName;
        }

        public void Cleanup()
        {
            _application = null;
        }
    }
}
