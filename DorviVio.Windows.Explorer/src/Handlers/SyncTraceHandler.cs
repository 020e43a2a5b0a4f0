/*
 * Listens on the messenger for requests to trace a drive's sync. When the requested drive id
 * matches a configured storage, it queues a drive sync activity with folder-sync-trace parameters
 * on the file activity handler. The listener is registered in the constructor, so requests are
 * handled from the moment the object exists.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Desktop.UI.Support.Message;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class SyncTraceHandler
    {
        #region Fields

        private IMessenger _messenger;
        private IFileActivityHandler _fileActivityHandler;
        private Configuration _configuration;

        #endregion Fields

        #region Constructor

        public SyncTraceHandler(IMessenger messenger, IFileActivityHandler fileActivityHandler, Configuration configuration)
        {
            _messenger = messenger;
            _fileActivityHandler = fileActivityHandler;
            _configuration = configuration;
            // Registers with this instance as the recipient, so the handler stays subscribed for
            // as long as the messenger keeps the registration.
            _messenger.Register<StartDriveSyncTraceMessage>(this, StartDriveSyncTraceMessageHandler);
        }

        #endregion Constructor

        #region Message Handlers

        private void StartDriveSyncTraceMessageHandler(StartDriveSyncTraceMessage message)
        {
            // Each configured storage is converted to storage info to get its drive id, and that
            // id is compared with the one in the message.
            var driveEntry = _configuration.Storages.Find(s => message.DriveId == s.ToStorageInfo().GetDriveId());
            // If no storage has the requested drive id, the message is dropped and nothing is
            // queued.
            if (driveEntry != null)
            {
                // The activity names DriveSyncTask as the task type and wraps the matched storage
                // in a RootItem. The FolderSyncTraceParameters mark this run as a trace rather
                // than a plain sync.
                FileActivitySyncItem activityItem = new FileActivitySyncItem(typeof(DriveSyncTask),
                    new RootItem(driveEntry))
                {
                    Parameters = new FolderSyncTraceParameters()
                };
                _fileActivityHandler.AddToQueue(activityItem);
            }
        }

        #endregion
    }
}
