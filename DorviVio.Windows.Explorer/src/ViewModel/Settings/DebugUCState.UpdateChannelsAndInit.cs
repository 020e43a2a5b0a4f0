/*
 * Holds the debug settings screen's editable state: logging, TLS, download and file-activity
 * threads, preview, media player, user backup and update channel. Initialize copies each value
 * from the live configuration and from static settings on the preview, download and SOAP
 * components. It then starts an asynchronous load of update channels from the server.
 * IsAnyFieldsChanged compares the editable fields against those same sources, so it turns false
 * again once Initialize has reloaded them. Cancel reruns Initialize to throw away edits.
 */
using GalsaRio.Common.Config;
using GalsaRio.Log;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.EsUpdates;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Preview.Modules.PreviewDocument;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    public partial class DebugUCState : INotifyPropertyChanged, INotifyChildPropertyChanged
    {
        #region === Properties ===

        // Preview
        public Boolean IsPreviewShowErrors { get; set; }

        // Media Player
        public Boolean IsMediaPlayerEnabled { get; set; }

        public String MediaPlayerExtensions { get; set; }

        // User Folders Backup
        public Boolean IsUserBackupEnabled { get; set; }

        /// <summary>
        /// Get/Set the current Developer Mode
        /// </summary>
        public Boolean IsDeveloperMode { get; private set; }

        public List<AppVersionChannelInfo> UpdateChannels { get; private set; }

        /// <summary>
        /// False both when the channel load failed, which leaves the list null, and when the server
        /// returned an empty list.
        /// </summary>
        public Boolean HasUpdateChannels
        {
            get
            {
                return UpdateChannels == null ? false : UpdateChannels.Count > 0;
            }
        }

        public int UpdateChannelSelectedIndex { get; set; }

        /// <summary>
        /// Reads the private index that GetVersionChannels sets through SetUpdateChannelIndex, not
        /// UpdateChannelSelectedIndex. It is null until channels have loaded, or after a failed
        /// load.
        /// </summary>
        public int? UpdateChannelId
        {
            get
            {
                var avc = UpdateChannels?[_updateChannelSelectedIndex];
                if (avc == null)
                    return null;

                return avc.Id;
            }
        }

        /// <summary>
        /// These attributes take the property out of automatic change notification. Initialize
        /// raises its change signal by hand through NotifyPropertyChangedServices instead.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsAnyFieldsChanged
        {
            get
            {
                DorviVio.Windows.Common.Config.Configuration config = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance;

                // The read-only TLS mode in use, the process start time and HomeFolderPath are
                // loaded but not compared, so they never count as edits. When no channels are
                // loaded and no channel is configured, both channel ids are null and compare
                // equal.
                var res = GalsaRio.Common.Config.SettingsBase<CommonSettings>.Instance.LogDetailsLevel != LogLevel
                          || ShareSoapHandler.Instance.TlsProtocolConfigured != TlsModeConfigured
                          || DownloadThreadsNo != DownloadTask.DownloadThreads
                          || DownloadMinSize != DownloadTask.DownloadThreadsMinSize
                          || FileActivityThreadsNo != App.Instance.FileActivityHandler.MaxTasks
                          || PreviewBrowserName != PreviewDocumentWindow.BrowserControlName
                          || SystemNameString != config.Debug.SystemName
                          || IsShowCopyPath != config.Debug.IsShowCopyPath
                          || IsShowShareFiles != config.Debug.IsShowShareFiles
                          || IsUseFilesCache != config.Debug.IsUseFilesCache
                          || IsLogingAllFSW != config.Debug.IsLoggingAllFSW
                          || IsPreviewEnableThumbnail != PreviewDocumentWindow.IsEnablePreviewThumbnail
                          || IsPreviewStopBeforeLoad != PreviewDocumentWindow.IsStopBeforeLoad
                          || IsPreviewShowErrors != PreviewDocumentWindow.IsShowErrors
                          || IsMediaPlayerEnabled != config.Debug.IsMediaPlayerEnabled
                          || MediaPlayerExtensions != config.Debug.MediaPlayerExtensions
                          || UpdateChannelId != config.Debug.UpdateChannelId
                          || IsUserBackupEnabled != config.Debug.IsUserBackupEnabled
                          || IsShowErrorsInFA != config.Debug.IsShowErrorsInFA;
                return res;
            }
        }

        public ICommand CancelCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand BrowseCommand { get; private set; }
        public ICommand StartBackupNowCommand { get; private set; }

        #endregion === Properties ===

        #region === Methods ===

        /// <summary>
        /// Reloads every field from the current settings, dropping any unsaved edits. Cancel calls
        /// it for that reason.
        /// </summary>
        private void Initialize()
        {
            DorviVio.Windows.Common.Config.Configuration config = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance;
            UserSettings userSettings = config.UserSettings;

            // refresh the changed state
            NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsAnyFieldsChanged));

            LogLevel = GalsaRio.Common.Config.SettingsBase<CommonSettings>.Instance.LogDetailsLevel;
            // The process start time is kept for display only and has no configured counterpart.
            this._StartedAt = Process.GetCurrentProcess().StartTime;
            TlsModeConfigured = ShareSoapHandler.Instance.TlsProtocolConfigured;
            TlsModeInUse = ShareSoapHandler.Instance.TlsProtocolUse;
            TlsModeSpmString = GetServicePointManagerProtocols();

            DownloadThreadsNo = DorviVio.Windows.FileActivity.Tasks.DownloadTask.DownloadThreads;
            DownloadMinSize = DorviVio.Windows.FileActivity.Tasks.DownloadTask.DownloadThreadsMinSize;
            FileActivityThreadsNo = App.Instance.FileActivityHandler.MaxTasks;
            PreviewBrowserName = PreviewDocumentWindow.BrowserControlName;
            HomeFolderPath = userSettings.HomeFolder;
            SystemNameString = config.Debug.SystemName;

            IsShowCopyPath = config.Debug.IsShowCopyPath;
            IsShowShareFiles = config.Debug.IsShowShareFiles;
            IsUseFilesCache = config.Debug.IsUseFilesCache;
            IsLogingAllFSW = config.Debug.IsLoggingAllFSW;
            IsShowErrorsInFA = config.Debug.IsShowErrorsInFA;

            // Preview
            IsPreviewEnableThumbnail = PreviewDocumentWindow.IsEnablePreviewThumbnail;
            IsPreviewStopBeforeLoad = PreviewDocumentWindow.IsStopBeforeLoad;
            IsPreviewShowErrors = PreviewDocumentWindow.IsShowErrors;

            // Media Player
            IsMediaPlayerEnabled = config.Debug.IsMediaPlayerEnabled;
            MediaPlayerExtensions = config.Debug.MediaPlayerExtensions;

            // User Folders Backup
            IsUserBackupEnabled = config.Debug.IsUserBackupEnabled;

            // The channel load is async void, so Initialize returns before channels arrive. Until
            // then HasUpdateChannels and UpdateChannelId reflect the previous list or null.
            GetVersionChannels();
        }

        /// <summary>
        /// Loads the update channels from the server and selects the configured one, or the
        /// server's default channel when none is configured. A failed load is logged and leaves no
        /// channels, which hides the choice.
        /// </summary>
        private async void GetVersionChannels()
        {
            try
            {
                // Awaiting here lets the channel list arrive without blocking Initialize.
                UpdateChannels = await _updatesApi.GetUpdateChannels();
                var configuredId = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.Debug.UpdateChannelId;
                // Matches the configured id when one is set, otherwise the server's default
                // channel. For example, configured id 7 with channel ids 3, 7, 9 gives index 1.
                // With no configured id and no default channel, FindIndex returns -1. A null list
                // gives -1 through the null-coalescing fallback. Both cases select index 0.
                var index = UpdateChannels?.FindIndex(c => configuredId.HasValue ? c.Id == configuredId.Value : c.IsDefault) ?? -1;
                SetUpdateChannelIndex(index < 0 ? 0 : index);
                // Copies the chosen index into the bound public property so the view shows the
                // same channel that UpdateChannelId reports.
                UpdateChannelSelectedIndex = _updateChannelSelectedIndex;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Clearing the list makes HasUpdateChannels false and UpdateChannelId null, so a
                // list from an earlier successful load does not stay visible after a failure.
                UpdateChannels = null;
            }
        }

        private void Cancel(object parameter)
        {
            // A boxed true parameter reverts without asking. Any other parameter shows a Yes/No
            // confirmation that defaults to No, and edits are kept unless the user picks Yes.
            if (
                (parameter is bool && (bool)parameter)
                ||
                _view.ShowMessageBox("Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes
                )
            {
                Initialize();
            }
        }

        #endregion === Methods ===
    }
}
