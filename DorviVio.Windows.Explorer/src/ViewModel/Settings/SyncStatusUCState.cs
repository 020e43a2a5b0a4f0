/*
 * View-model state for a sync status panel that shows each storage's sync state and when files
 * were last synchronized. Messenger handlers restart the sync timer on request, clear a storage's
 * syncing flags once no folder sync task is running for a reported path, and rebuild the storage
 * list from configuration when a listed storage is removed from sync. Storage entries are matched
 * by URL prefix or relative URL.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Common.Wpf.Utils;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.Sync.Services;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using GalsaRio.Common.Config;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class SyncStatusUCState
    {
        private ITimer _syncTimer;
        private IDbContextHelper _dbContextHelper;
        private IFileActivityHandler _fileActivityHandler;
        private StorageListHandler _storageListHandler;
        private CommonService commonService;

        #region Properties
        private string RootPath => _commonService.RootPath;

        /// <summary>
        /// Excluded from change notification because it is recomputed through the helper on every
        /// access.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();

        public bool IsLoading { get; private set; }

        public int SyncInterval { get; set; }

        public DateTime LastSyncTime { get; set; }

        /// <summary>
        /// Not auto-notified because it depends on LastSyncTime, the clock and StoragesList.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string LastSyncText
        {
            get
            {
                var now = DateTime.Now;

                // DateTime.MinValue marks that no sync has happened yet, so the fallback message
                // is returned.
                if (LastSyncTime != DateTime.MinValue)
                {
                    var timeString = ChangeAMPMToPersian();
                    var timeSpan = now.Subtract(LastSyncTime);
                    // Uses the same-day phrase only when the calendar dates match; otherwise
                    // timeSpan.Days, which counts whole elapsed 24-hour periods, is passed to the
                    // relative-day lookup.
                    var dayPhrase = (LastSyncTime.Date != now.Date) ? LocalizationUtils.GetDateStringByRelativeDays(timeSpan.Days) : "امروز";
                    // Adds the plural suffix only when more than one storage is counted; a storage
                    // counts unless its login status is one of the three invalid ones, so an entry
                    // with null StorageInfo is counted.
                    return $"آخرین زمان همگام سازی فایل{(StoragesList.Count(a => !(a.StorageInfo?.LoginStatus is StorageLoginStatus.InvalidUsernameOrPassword or StorageLoginStatus.InvalidESToken or StorageLoginStatus.NoPermissions)) > 1 ? "‌ها" : "")}: {dayPhrase} ساعت {timeString}";
                }
                return "هنوز فایلی همگام‌سازی نشده";
            }
        }

        public ObservableCollection<RootItem> StoragesList { get; private set; } = new ObservableCollection<RootItem>();

        /// <summary>
        /// Time of the last sync, hours and minutes, with the Persian before/after-noon marks.
        /// </summary>
        private string ChangeAMPMToPersian()
        {
            // The invariant culture yields the AM/PM marks that the Replace calls expect; for
            // example, 14:05 becomes "02:05 PM", then the PM mark is replaced with its Persian
            // form.
            return LastSyncTime.ToString("hh:mm tt", System.Globalization.CultureInfo.InvariantCulture).Replace("AM", "ق.ظ").Replace("PM", "ب.ظ");
        }
        public RootItem CurrentStorage { get; private set; }

        public bool IsStartStopEnabled { get; set; } = true;
        public bool IsStartSyncDropDownOpen { get; set; }
        public bool IsSyncing { get; set; }

        /// <summary>
        /// True when the edited interval differs from the saved setting; no other field is
        /// compared.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsAnyFieldsChanged =>
            CommonSettings.Instance.SyncInterval != SyncInterval;

        public ICommand CancelCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand StartSyncCommand { get; private set; }
        public ICommand FullSyncCommand { get; private set; }
        public ICommand StopSyncCommand { get; private set; }
        #endregion

        #region Event subscribe and unsubscribe
        private IView _view;
        #endregion

        #region Event handlers
        /// <summary>
        /// Receive sync now message
        /// </summary>
        private void SyncNowMessageHandler(SyncNowMessage message)
        {
            // Does nothing when no timer has been set; otherwise it disables the start/stop
            // control and restarts the timer by stopping and then starting it.
            if (_syncTimer != null)
            {
                IsStartStopEnabled = false;
                _syncTimer.Stop(); //Stop sync timer
                _syncTimer.Start();
            }
        }

        /// <summary>
        /// Clear the storage's sync status once its folder sync has ended
        /// </summary>
        private void GetOverlayStatusMessageHandler(GetOverlayStatusMessage message)
        {
            try
            {
                // Searches a snapshot of the list, and the first storage whose Url is a prefix of
                // the reported local path wins.
                RootItem storageItem = StoragesList.ToList().FirstOrDefault(s => (s.StorageInfo != null && message.LocalPath.StartsWith(s.StorageInfo.Url)));
                // Flags are cleared only when no folder sync task is still running for that path.
                if (storageItem != null && !_fileActivityHandler.IsFolderSyncTaskRunning(message.LocalPath))
                {
                    storageItem.SyncStatus.IsSyncing = false;
                    storageItem.SyncStatus.IsProcessingFolders = false;
                    storageItem.SyncStatus.FilePath = null;
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex) { GalsaRio.Log.Logger.Error(ex); }
        }

        /// <summary>
        /// Remove from sync
        /// </summary>
        private void RemoveFromSyncMessageHandler(RemoveFromSyncMessage message)
        {
            try
            {
                if (message?.StorageItem != null)
                {
                    RootItem storageItem = message.StorageItem.Root;
                    // The removed item's root is looked up by relative URL, and only a match
                    // triggers a full rebuild from the configured storages.
                    if (StoragesList.Any(s => s.RelativeUrl.Equals(storageItem.RelativeUrl)))
                        RefreshStoragesListInternal(Configuration.Instance
                            .Storages.ConvertAll(s => s.ToStorageInfo()));
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex) { GalsaRio.Log.Logger.Error(ex); }
        }
        #endregion
    }
}
