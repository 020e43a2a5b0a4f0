/*
 * Drives the sync section of the settings view. User commands either force a full resync or stop
 * the sync timer, and messenger messages update each storage's SyncStatus flags.
 * SyncStatusMessageHandler resets every storage when overall sync state changes, while
 * FolderSyncingMessageHandler and CheckSetCurrentStorage mark one storage as active. Initialize
 * loads the sync interval and the storage list, then subscribes to storage changes. Every refresh
 * of the storage list is marshalled to the UI dispatcher.
 */
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Config;

    namespace DorviVio.Windows.Explorer.ViewModel.Settings {
    public partial class SyncStatusUCState {
        // ReSharper disable once UnusedMember.Local
        private void FullSync(object parameter) {
            // The default button is No, so dismissing the dialog leaves everything unchanged.
            if (_view.ShowMessageBox(LocaleStrings.Instance.StringConfirmFullSync, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes) {
                // Folder settings are cleared only when a timer exists; without one, confirming
                // has no effect.
                if (_syncTimer != null) {
                    DownloadsDb.RemoveAllFolderSettings();
                    _syncTimer.Stop();
                    _syncTimer.Start();
                }
            }
        }

        // ReSharper disable once UnusedMember.Local
        private async void StopSync(object parameter) {
            if (_syncTimer != null) {
                IsStartStopEnabled = false;
                IsStartSyncDropDownOpen = false;
                _syncTimer.Stop();
                // The task is not awaited, so StopSync returns at once and the control is
                // re-enabled about a second later. SyncStatusMessageHandler may also re-enable it
                // sooner.
                Task.Run(async () => {
                    await Task.Delay(1000);
                    IsStartStopEnabled = true;
                });
                
            }
        }

        private void SyncStatusMessageHandler(SyncStatusMessage message) {

            var downloadsDb = DownloadsDb;
            IsStartStopEnabled = true;

            // ToList takes a snapshot, so changes to StoragesList during the loop do not disturb
            // the iteration.
            foreach (var storage in StoragesList.ToList()) {
                storage.SyncStatus.IsSyncing = false;
                storage.SyncStatus.SyncProgress = 0;
                storage.SyncStatus.IsProcessingFolders = false;
                storage.SyncStatus.FilePath = null;
                storage.SyncStatus.IsUploading = false;
                // && binds tighter than ||, so the flag is true if either of two cases holds. One
                // case is a non-null StorageInfo.Url with any synced option whose URL starts with
                // it. The other is a non-null FileUrl whose own option has IsSynced true.
                storage.SyncStatus.HasAddedToSyncFiles = storage.StorageInfo?.Url != null && downloadsDb.ExistsSyncedOptionsStartsWith(storage.StorageInfo.Url) || storage.FileUrl != null && downloadsDb.FindOneSyncOptionsByUrl(storage.FileUrl)?.IsSynced == true;
            }

            IsSyncing = message.IsSyncing;

            // The timestamp is written when a sync starts, so the LastSyncTime shown after it
            // stops is that start time.
            if(IsSyncing) {
                SyncStateSettings.Instance.LastSyncTime = DateTime.Now;
                IsStartSyncDropDownOpen = false;
            } else
            {
                CurrentStorage = null;
                LastSyncTime = SyncStateSettings.Instance.LastSyncTime;
            }

        }

        private void FolderSyncingMessageHandler(FolderSyncingMessage message) {
            // Messages arriving while not syncing, or for folders with no Root, are ignored. The
            // storage title is matched case-insensitively in the current culture, and only the
            // Start status changes any state.
            if (IsSyncing && message.Folder?.Root != null) {
                var storage = StoragesList.FirstOrDefault(s => s.Title.Equals(message.Folder.Root.Title, StringComparison.CurrentCultureIgnoreCase));
                if (storage != null) {
                    if (message.SyncingStatus == SyncingStatus.Start) {
                        storage.SyncStatus.IsSyncing = true;
                        storage.SyncStatus.IsProcessingFolders = true;
                        storage.SyncStatus.FilePath = message.Folder.RelativePath;
                    }
                }
            }
        }

        private void CheckSetCurrentStorage(string storageName) {
            // The current storage is switched only when none is set or a different non-null name
            // arrives. A null name keeps the existing storage. The storage being replaced is
            // marked finished at progress 100.
            if (CurrentStorage == null || storageName != null && !storageName.Equals(CurrentStorage.Title)) {
                //set current storage as disabled
                if (CurrentStorage != null) {
                    CurrentStorage.SyncStatus.IsSyncing = false;
                    CurrentStorage.SyncStatus.IsProcessingFolders = false;
                    CurrentStorage.SyncStatus.SyncProgress = 100;
                }

                //set new current storage
                CurrentStorage = StoragesList.FirstOrDefault(s => s.Title.Equals(storageName));
            }
            if (CurrentStorage != null) {
                CurrentStorage.SyncStatus.IsSyncing = true;
                CurrentStorage.SyncStatus.HasAddedToSyncFiles = true;
            }

        }
        /// <summary>
        /// With RootPath "C:\Sync\" and path "C:\Sync\Docs\a.txt", the prefix is cut to give
        /// "Docs\a.txt", and the text before the first '\' gives "Docs". A path that still begins
        /// with a drive letter, such as "D:\x", yields an empty string. Any exception, such as one
        /// from a null path, also yields an empty string.
        /// </summary>
        private string GetStorageNameByPath(string path) {
            var result = string.Empty;
            var relativePath = RootPath;
            try {
                if (path.StartsWith(relativePath))
                {
                    path = path.Substring(relativePath.Length);
                }
                if (!(path.Length > 1 && char.IsLetter(path[0]) && path[1] == Path.VolumeSeparatorChar)) {
                    // A forward slash is searched for only when the path has no backslash. A path
                    // with no separator is returned whole.
                    var index = path.IndexOf(Path.DirectorySeparatorChar);
                    if (index == -1) {
                        index = path.IndexOf(Path.AltDirectorySeparatorChar);
                    }
                    if (index != -1) {
                        result = path.Substring(0, index);
                    } else {
                        result = path;
                    }
                }
            }
            catch {
            }
            return result;
        }

        /// <summary>
        /// Loads the saved sync interval and the storage list (also used to drop unsaved edits).
        /// </summary>
        private void Initialize() {
            InitValues();
            InitializeStorages();
        }

        /// <summary>
        /// Refreshes the storage list from the changed storages, on the UI thread.
        /// </summary>
        private void StoragesChangedMessageHandler(StoragesChangedMessage message) {
            // Invoke blocks the calling thread until the refresh has run on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke((Action<List<StorageInfo>>)RefreshStoragesListInternal, message.Storages);
        }

        private void InitValues() {
            SyncInterval = CommonSettings.Instance.SyncInterval;
        }

        private void InitializeStorages() {
            System.Windows.Application.Current.Dispatcher.Invoke((Action<List<StorageInfo>>)RefreshStoragesListInternal, Configuration.Instance.Storages.ConvertAll(s => s.ToStorageInfo()));
            // The subscription is registered after the initial load from configuration, so later
            // storage changes replace that list.
            Messenger.Default.Register<StoragesChangedMessage>(this, StoragesChangedMessageHandler);
        }

        private void ShowStopSyncWarning() {
            _view.ShowMessageBox(LocaleStrings.Instance.StringSyncStopWarning, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }
    }
}
