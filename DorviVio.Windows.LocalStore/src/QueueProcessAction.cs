namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// ESFiles.Action codes of the queue entries a conflict resolution makes (keep the server's
    /// copy, keep the local one, keep both as a local copy), in ESFiles' legacy int codes.
    /// </summary>
    public enum QueueProcessAction
    {
        DOWNLOAD = ESFiles.FILE_DOWNLOAD,
        UPLOAD = ESFiles.FILE_UPLOAD,
        UPLOADAREXECUTED = ESFiles.FILE_LOCALCOPY,
    }

    /// <summary>
    /// ESFiles.EventSource of an entry the user made: neither the watcher's (100) nor the
    /// server's (200) nor a shared file's (300) event.
    /// </summary>
    public enum FileEventSourceType
    {
        USER_ACTION = 0,
    }
}
