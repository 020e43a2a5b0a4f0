/*
 * Lists the kinds of operation a file activity item can stand for. Every member has an explicit
 * integer value, so reordering the members leaves their numbers unchanged.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    /// <summary>
    /// This defines the action of a FileActivityItem
    /// </summary>
    public enum FileActivityAction
    {
        Move = 0,
        Copy = 1,
        Delete = 2,
        Upload = 3,
        Download = 4,
        Open = 5,
        OpenWithDelta = 6,

        CopyMove = 7,
        Save = 8,
        SaveWithDelta = 9,
        CheckOut = 10,
        CheckIn = 11,
        UndoCheckOut = 12,
        Zip = 13,
        RemoveFromRecycleBin = 14,
        RemoveFromSync = 15,
        AddToSync = 16,
        Preview = 17,
        CreateFolder = 18,
        Close = 19,
        SyncConflict = 20,
        Rename = 21,
        SyncAction = 22,
        AddFavouriteItems = 23,
        DeleteFavouriteItems = 24,
        ClearHistoryItems = 25,
        WebEdit = 26,
        CreateDocument = 27,
        /// <summary>
        /// Custom holds the highest value, 28. A new member needs an unused number, or two names
        /// would share one value.
        /// </summary>
        Custom = 28,
    }
}
