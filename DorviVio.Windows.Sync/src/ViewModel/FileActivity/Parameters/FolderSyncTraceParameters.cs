/*
 * Declares no members beyond its FileActivityItemParameters base.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters
{
    public class FolderSyncTraceParameters : FileActivityItemParameters
    {
    }
}
