// Stand-in for the Office primary interop assembly Microsoft.Office.Interop.Excel (not served): the
// COM interfaces and events the code uses. Nothing implements them here; on Windows Excel does.
namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);

    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);

    public delegate void AppEvents_WindowDeactivateEventHandler(Workbook Wb, Window Wn);

    public interface Application
    {
        Workbooks Workbooks { get; }

        bool Visible { get; set; }

        int Hwnd { get; }

        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;

        event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;

        event AppEvents_WindowDeactivateEventHandler WindowDeactivate;
    }

    public interface Workbooks
    {
        int Count { get; }

        Workbook this[object Index] { get; }

        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        string FullName { get; }

        bool Saved { get; }

        Application Application { get; }
    }

    public interface Window
    {
    }
}
