namespace DorviVio.Windows.ContextMenuEx
{
    /// <summary>
    /// Commands the menu sends to the sync app's window (WinApiProvider.SendMessageBool and
    /// SendMessageIntPtr hand them over as WM_COPYDATA). The values must match the app's
    /// definitions, the WM_ES_* constants of its ShellExMessageHandler.
    /// </summary>
    public enum WindowMessages
    {
        CMD_SETTINGS_SYNC_ADD_FOLDER = 1032,        // WM_ES_CREATE_SYMLINK
        CMD_FILE_VERSIONS = 1039,                   // WM_ES_OPEN_VERSIONS
        CMD_FILE_DELETE_FOLDER_SYNC = 1043,         // WM_ES_REMOVE_SYMLINK
        CMD_FILE_SHAREE = 1044,                     // WM_ES_SHARE_FILE
        CMD_FILE_STATUS_SET_REPLACEMENT = 1051,     // WM_ES_CONFLICT_RESOLVE
        CMD_FILE_STATUS_CONFLICTED = 1052,          // WM_ES_IS_CONFLICT_FOLDER (this item only)
        CMD_FILE_CHECKOUT_FLAG = 1053,              // WM_ES_FILE_CHECKED_OUT
        CMD_FILE_CHECKOUT = 1054,                   // WM_ES_FILE_CHECK_OUT
        CMD_FILE_CHECKIN = 1055,                    // WM_ES_FILE_CHECK_IN
        CMD_FILE_ROLLBACK = 1056,                   // WM_ES_FILE_UNDO_CHECK_OUT
        CMD_SETTINGS_SYNC_ADD_FILES = 1058,         // WM_ES_ADD_FILE_TO_SYNC
        CMD_SETTINGS_BACKUP_ADD_FOLDER = 1059,      // WM_ES_ADD_TO_BACKUP
    }
}
