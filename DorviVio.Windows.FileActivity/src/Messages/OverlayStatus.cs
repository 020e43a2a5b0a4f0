using DorviVio.Windows.FileActivity.Messages;

namespace DorviVio.Windows.FileActivity.Messages
{
    /// <summary>
    /// Represent overlay status of a file
    /// </summary>
    public enum OverlayStatus
    {
        NotSynced = 0,
        AddedToSync = 1,
        Conflict = 2,
        Error = 3,
        Processing = 4,
        CheckedOut = 5,
        CheckedOutByMe = 6,
        Green = 7,
        Viewer = 8,
    }
}
