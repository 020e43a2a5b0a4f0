// Stand-in for the Office primary interop assembly Microsoft.Office.Interop.Word (not served): the
// COM interfaces and events the code uses. Nothing implements them here; on Windows Word does.
namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0
    }

    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);

    public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);

    public interface Application
    {
        Documents Documents { get; }

        Document ActiveDocument { get; }

        Options Options { get; }

        int BackgroundSavingStatus { get; }

        bool Visible { get; set; }

        void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null);

        event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;

        event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;
    }

    public interface Documents
    {
        Document Open(object FileName);
    }

    public interface Document
    {
        string FullName { get; }

        bool Saved { get; }

        Application Application { get; }

        Window ActiveWindow { get; }
    }

    public interface Window
    {
        int Hwnd { get; }
    }

    public interface Options
    {
        bool BackgroundSave { get; set; }
    }
}
