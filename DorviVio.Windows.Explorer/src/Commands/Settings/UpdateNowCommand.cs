using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.FileActivity.ViewModel.Update;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Config;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Settings
{
    /// <summary>
    /// Used when the user manually requests the app to be updated
    /// If the time threshold has expired, this will call the updates soap service for the latest version,
    /// and if the latest version found is higher than the current version an update available message is sent.
    /// The download of the update is then queued, unless a download is already in progress.
    /// </summary>
    public class UpdateNowCommand : ICommand
    {
        #region private member
        private IFileActivityHandler _fileActivityHandler;
        private UpdatesSoapHandler _updatesSoapHandler;
        private UpdatesManagerService _updatesManager;
        private IMessenger _messenger;
        private AboutUCState _aboutState;
        #endregion

        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="fileActivityHandler"></param>        
        public UpdateNowCommand(IFileActivityHandler fileActivityHandler, UpdatesSoapHandler updatesSoapHandler, IMessenger messenger, UpdatesManagerService updatesManager, AboutUCState aboutUCState)
        {
            _fileActivityHandler = fileActivityHandler;
            _updatesSoapHandler = updatesSoapHandler;
            _messenger = messenger;
            _updatesManager = updatesManager;
            _aboutState = aboutUCState;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        [Log]
        public void Execute(object parameter)
        {
            UpdateInfo updateInfo;

            updateInfo = parameter as UpdateInfo;
            if (updateInfo == null)
                return;

            // Stored before the expiry check, so the about page gets this UpdateInfo even when no
            // service call is made.
            _aboutState.UpdateInfo = updateInfo;
            //Check if updates check is overdue
            if (DateTime.Now > _updatesManager.LastCheckForUpdateAt + DorviVio.Windows.Common.Constants.UPDATE_EXPIRATION_INTERVAL)
            {
                //Check the relevant channel for updates
                int? updateChannelId = SettingsBase<Configuration>.Instance.Debug.UpdateChannelId;

                DorviVio.Windows.Common.EsUpdates.Application latestVersion = _updatesSoapHandler.GetUpdateInfo(updateChannelId);
                if (latestVersion != null)
                {
                    // Version.Parse throws on a malformed or empty VersionName, which aborts the
                    // command before the download is queued.
                    Version latestVersion2 = Version.Parse(latestVersion.VersionName);

                    // Versions are compared by component, so 1.10.0 is newer than 1.9.5; an equal
                    // or older version sends no message.
                    if (latestVersion2 > updateInfo.Version)
                        _messenger.Send(new UpdateAvailableMessage(latestVersion2, latestVersion.Url, latestVersion.Changes));
                }
            }

            DataTimerItem<UpdateInfo> customTask = new DataTimerItem<UpdateInfo>(typeof(DownloadUpdateTask), updateInfo);
            // The task is attached to updateInfo even when it is not queued.
            updateInfo.UpdateTask = customTask;
            // Any in-progress DataTimerItem<UpdateInfo> blocks a second one; items that are queued
            // but not in progress do not.
            if (!_fileActivityHandler.QueueItems.Any(item => item.IsProgress && item is DataTimerItem<UpdateInfo>)) //Don't add again, it's still in queue
                _fileActivityHandler.AddToQueue(customTask);
        }

        #endregion
    }
}
