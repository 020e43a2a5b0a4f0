// Stand-in for the Office primary interop assembly Microsoft.Office.Interop.Outlook (not served): the
// COM interfaces the code uses. Nothing implements them here; on Windows Outlook does.
namespace Microsoft.Office.Interop.Outlook
{
    public interface Application
    {
        NameSpace Session { get; }

        object CreateItemFromTemplate(string TemplatePath, object InFolder = null);

        object ActiveWindow();
    }

    public interface NameSpace
    {
        object OpenSharedItem(string Path);
    }

    public interface MailItem
    {
        Application Application { get; }

        void Display(object Modal = null);
    }
}
