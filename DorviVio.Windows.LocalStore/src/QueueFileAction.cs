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
        Changed,
        Delete,
        Rename,
        Move,
        CreateFolder,
        CheckedOutChange,
        RenameMappedFolder,
        Conflict,
        FileConflict,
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
        FILE_ACTION_DELETED_DIRECTORY,

        // Other names of the actions above, as the producers of the local upload queue spell them
        // (the watcher, the folder upload and rename tasks, backup); UploadQueueService maps only
        // New, Delete and Rename to tasks, and the conflict choices DOWNLOAD_CONFLICT and
        // UPLOAD_CONFLICT.
        BeforeUpload = New,
        Upload = New,
        Move_To = New,
        Add = New,
        BeforeDownload = Delete,
        Remove = Delete,
        Update = Rename,
    }
}
