namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// What a queued file entry is waiting for (ESFiles.FileAction, ServerChangeEvent.EventAction).
    /// Stored as its number; NoAction (0) is the column default.
    /// </summary>
    public enum QueueFileAction
    {
        NoAction = 0,
        New,
        Add,
        Changed,
        Update,
        Delete,
        Remove,
        Rename,
        Move,
        Move_To,
        CreateFolder,
        CheckedOutChange,
        RenameMappedFolder,
        Conflict,
        FileConflict,
        BeforeUpload,
        BeforeDownload,
        Upload,
        Download,
        AdminBackupFolder,
        RenameFoldersFilesQueue,
        ReopenFoldersFilesQueue,
        Server_ChangeOrCreate,
        Server_Delete,
        Server_Rename,
        Server_RenameMappedFolder,
        CREATE,
        DOWNLOAD,
        DOWNLOAD_FROM_SERVER,
        DELETE_ON_SERVER,
        DOWNLOAD_CONFLICT,
        UPLOAD_CONFLICT,
        AREAEXECUTED_CONFLICT,
        FILE_ACTION_NONE,
        FILE_ACTION_NEW_FOLDER,
        FILE_ACTION_RENAMED,
        FILE_ACTION_DELETED_DIRECTORY
    }
}
