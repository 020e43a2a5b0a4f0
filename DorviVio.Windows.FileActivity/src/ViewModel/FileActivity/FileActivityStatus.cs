namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    /// <summary>
    /// Define status used within FileActivityItem
    /// </summary>
    public enum FileActivityStatus
    {
        InQueue = 0,
        Failed = 1,
        Cancelled = 2,
        Completed = 3,
        Expired = 4,
        Processing = 5,
        Retrying = 6,
        Uploading = 7,
        Downloading = 8,
        Scanning = 9,
        Finishing = 10,
        Waiting = 11,
        Warning = 12,
        // An upload held back until it may go on (the queue treats it as still active).
        Paused = 13,
        // A completed sync item that a later one for the same file superseded.
        CompletedAndRemoved = 14,
    }
}
