namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Kind of a stored conflict (FilesConflict.ConflictType), stored as its number.
    /// </summary>
    public enum ConflictType
    {
        /// <summary>
        /// Rows stored before the ConflictType column existed get 1, the column default: a plain conflict.
        /// </summary>
        Conflict = 1,
        MultipleConflict,
        KeepBothConflict,
        ConflictRecovery,
        RemoteRecoveryDeleted,
        LookingForUpdate,
        Uploading,
        DELETED_AND_NEW,
        FOLDER_MISMATCH,
        ERROR
    }
}
