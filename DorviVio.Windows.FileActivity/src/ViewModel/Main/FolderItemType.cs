/*
 * Classifies folder items by kind. Generic is zero, so an unassigned field of this type reads as
 * Generic.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    public enum FolderItemType
    {
        Generic = 0,
        FileRequest = 1,
        Favourites = 2,
        History = 3,
        ManagedFolders = 4,
        SharedIn = 5,
        SharedOut = 6,
        Watches = 7,
        ShareApprovalPending = 8,
        CheckedOut = 9,
    }
}
