/*
 * Classifies a file activity failure as generic, network or FSW.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    public enum FileActivityFailureKind
    {
        Generic = 0,
        Network = 1,
        FSW = 2,
    }
}
