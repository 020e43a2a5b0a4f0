/*
 * Enumerates the editors a file type can map to. Default has the value zero.
 */
namespace DorviVio.Windows.FileActivity.ViewModel
{
    public enum FileTypeEditor
    {
        Default = 0,
        Word = 1,
        Excel = 2,
        PowerPoint = 3,
        Outlook = 4,
        WebEdit = 5,
    }
}
