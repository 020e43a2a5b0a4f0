namespace DorviVio.Windows.Common.Data
{
    /// <summary>
    /// The server-side change a <see cref="SyncFileInfo"/> reports.
    /// </summary>
    public enum SyncFileInfoAction
    {
        Create,
        Modify,
        Rename,
        Delete,
    }
}
