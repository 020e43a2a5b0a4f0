/*
 * Asks SyncTraceService to open or reuse a drive's trace window and start tracing it.
 */
using DorviVio.Desktop.UI.Support.Entity;
using DorviVio.Desktop.UI.Support.ViewModel;

namespace DorviVio.Desktop.UI.Support.Message
{
    #region StartSyncTraceMessage
    public class StartSyncTraceMessage
    {
        public DriveEntity Drive { get; }


        public StartSyncTraceMessage(DriveEntity driveEntity)
        {
            Drive = driveEntity;
        }
    } 
    #endregion
}
