using DorviVio.Windows.LocalStore;

namespace DorviVio.Windows.Sync.Services
{
    /// <summary>
    /// What the file system watcher saw for a queued local change, as FileSystemWatcherService
    /// writes it into ESFiles.Action; the numbers are ESFiles' action codes.
    /// </summary>
    public enum FilesInProgressAction
    {
        Added = ESFiles.FILE_CREATE,
        Deleted = ESFiles.FILE_DELETE,
        RenamedMoved = ESFiles.FILE_RENAME,
        Changed = ESFiles.FILE_CHANGE,
        Conflict = ESFiles.FILE_CONFLICT,
    }

    /// <summary>
    /// The same watcher actions as UploadQueueService reads them back from ESFiles.Action when it
    /// merges queued local changes: Changed is a new item (the watcher's create), Modified a change
    /// of its content.
    /// </summary>
    public enum FSFileActions
    {
        Changed = FilesInProgressAction.Added,
        Deleted = FilesInProgressAction.Deleted,
        Renamed = FilesInProgressAction.RenamedMoved,
        Modified = FilesInProgressAction.Changed,
    }
}
