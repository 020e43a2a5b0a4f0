namespace DorviVio.Windows.Common.Cache
{
    /// <summary>
    /// Sync rule of a folder: everything below it is synced, or nothing is.
    /// </summary>
    public enum FolderRules
    {
        syncNone,
        syncAll,
    }
}
