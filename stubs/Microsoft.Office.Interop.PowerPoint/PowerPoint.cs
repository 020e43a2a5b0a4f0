// Stand-in for the Office primary interop assembly Microsoft.Office.Interop.PowerPoint (not served):
// the COM interfaces and events the code uses. Nothing implements them here; on Windows PowerPoint does.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_PresentationBeforeSaveEventHandler(Presentation Pres, ref bool Cancel);

    public delegate void EApplication_PresentationSaveEventHandler(Presentation Pres);

    public delegate void EApplication_WindowDeactivateEventHandler(Presentation Pres, DocumentWindow Wn);

    public interface Application
    {
        Presentations Presentations { get; }

        MsoTriState Visible { get; set; }

        int HWND { get; }

        event EApplication_PresentationBeforeSaveEventHandler PresentationBeforeSave;

        event EApplication_PresentationSaveEventHandler PresentationSave;

        event EApplication_WindowDeactivateEventHandler WindowDeactivate;
    }

    public interface Presentations
    {
        int Count { get; }

        Presentation this[object Index] { get; }

        Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse,
            MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue);
    }

    public interface Presentation
    {
        string FullName { get; }

        MsoTriState Saved { get; }

        Application Application { get; }
    }

    public interface DocumentWindow
    {
    }
}
