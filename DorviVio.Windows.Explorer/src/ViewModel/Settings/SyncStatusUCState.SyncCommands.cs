/*
 * Handles sync commands and messages for the sync status settings view model: items added to sync,
 * rebuilding the shown storage list, cancelling or saving edits, and starting a sync. A storage
 * added to sync triggers a reload from configuration only when its root storage is not listed yet.
 * The reload keeps only storages that have synced items.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    public partial class SyncStatusUCState
    {
        private void AddToSyncMessageHandler(AddToSyncMessage message)
        {
            // A null message or a null item does nothing.
            if (message?.StorageItem is var item && item != null)
            {
                var owner = item.Root;
                if (!StoragesList.Any(s => s.RelativeUrl.Equals(owner.RelativeUrl)))
                {
                    RefreshStoragesListInternal(SettingsBase<Configuration>.Instance.Storages.ConvertAll(s => s.ToStorageInfo()));
                }
            }
        }

        private void RefreshStoragesListInternal(List<StorageInfo> newStoragesList)
        {
            IsLoading = true;
            try
            {
                _storageListHandler.RefreshStorageList(StoragesList, null, newStoragesList, null);

                // Filtering happens on a copy, then a new collection replaces StoragesList instead
                // of removing entries from the existing one.
                var updatedStoragesList = StoragesList.ToList();
                updatedStoragesList.RemoveAll(s => !s.HasSyncedItems);
                StoragesList = new ObservableCollection<RootItem>(updatedStoragesList);
            }
            finally
            {
                // The finally block clears IsLoading even if the refresh throws.
                IsLoading = false;
            }
        }

        private void Cancel(object parameter)
        {
            // No is the default answer, so only an explicit Yes calls Initialize.
            if (_view.ShowMessageBox("Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Initialize();
            }
        }

        private void Save(object parameter)
        {
            SettingsBase<CommonSettings>.Instance.SyncInterval = SyncInterval;
            SettingsBase<CommonSettings>.Save();

            InitValues();

            // For example, a SyncInterval of 15 gives a 15-minute timer interval, and Restart
            // applies it.
            _syncTimer.Interval = TimeSpan.FromMinutes(SyncInterval);
            _syncTimer.Restart();
        }

        private void StartSync(object parameter)
        {
            // If no timer exists, nothing happens and IsStartStopEnabled keeps its value.
            if (_syncTimer != null)
            {
                IsStartStopEnabled = false;
                _syncTimer.Stop();
                _syncTimer.Start();
            }
        }
    }
}
