/*
 * Carries one folder of trace results for a drive; SyncTraceService passes it to
 * SyncTraceDataProvider.ProcessFolder to merge into that drive's tree.
 */
using DorviVio.Desktop.UI.Support.Entity;

namespace DorviVio.Desktop.UI.Support.Message
{
    #region DriveSyncTraceResultMessage

    public class DriveSyncTraceResultMessage
    {
        public string DriveId { get; }
        public FolderDataEntity Folder { get; }
        public DriveSyncTraceResultMessage(string driveId, FolderDataEntity folder)
        {
            DriveId = driveId;
            Folder = folder;
        }
    } 
    #endregion
}
