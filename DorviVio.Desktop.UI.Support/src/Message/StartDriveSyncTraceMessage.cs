/*
 * Asks for the tracing of one drive to start, identified only by its Id.
 */
namespace DorviVio.Desktop.UI.Support.Message
{
    #region StartDriveSyncTraceMessage
    public class StartDriveSyncTraceMessage
    {
        public string DriveId { get; }

        public StartDriveSyncTraceMessage(string driveId)
        {
            DriveId = driveId;
        }
    } 
    #endregion
}
