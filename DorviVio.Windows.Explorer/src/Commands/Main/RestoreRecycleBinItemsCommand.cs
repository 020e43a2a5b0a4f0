/*
 * Restores the selected recycle-bin items after checking the selection and the network state.
 * ExecuteAsync calls EnsureIdle and rejects a selection with no non-backup items. It stops when
 * EnsureNetworkConnectedAsync reports false, and otherwise queues one custom activity for every
 * RecycleBinItem in the selection. The selection is kept in a field, and the queued activity
 * refers to it.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;
using System.Windows;
using System.Collections.Generic;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Sync.Interfaces;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using DorviVio.Windows.Explorer.Windows;
using System;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class RestoreRecycleBinItemsCommand : WaitableFilesViewModelCommand
    {
        private IIsOnlineProvider _isOnlineProvider;
        private readonly IFileActivityHandler _fileActivityHandler;
        /// <summary>
        /// Replaced on each run and handed to the activity as its item list.
        /// </summary>
        private IEnumerable<RecycleBinItem> _selectedItems;

        public RestoreRecycleBinItemsCommand(IFileActivityHandler fileActivityHandler, IWaitableFilesViewModel filesWaitable) : base(filesWaitable)
        {
            _isOnlineProvider = filesWaitable as IIsOnlineProvider;
            _fileActivityHandler = fileActivityHandler;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            EnsureIdle();

            // Uses the same backup filter as the other file commands: items whose root storage is
            // a user backup are left out, and the names serve only to count.
            var selectedItems = ((IList<object>)parameter)
                .Where(i => !((i as StorageItem)?.Root?.StorageInfo?.IsUserBackup ?? false))
                .Select(s => (s as StorageItem).Title + (s is FolderItem ? "/" : ""))
                .ToList();

            if (selectedItems.Count == 0)
            {
                await ShowMessageBoxAsync(StringAssets("SelectToRestore"), StringAssets("RestoreItem"));
                return;
            }

            // No confirmation prompt comes before this; a false result ends the command before
            // anything is queued.
            if (!await EnsureNetworkConnectedAsync(_isOnlineProvider)) return;

            // One activity restores the whole selection on the drive the items come from; its
            // item names the task (RestoreRecycleBinItemsTask) and the view is reloaded when it
            // has finished.
            _selectedItems = ((IList<object>)parameter).OfType<RecycleBinItem>().ToList();
            // Only the first item's storage name is used, so the whole selection is restored
            // against that storage.
            _selectedItems.First().GetStorageItemPath(out _, out string storageName);
            var restoreItem = new RestoreRecycleBinItemsFileActivityItem
            {
                RecycleBinItems = _selectedItems,
                StorageName = storageName,
                Action = FileActivityAction.Custom
            };
            // When Application.Current is null, no refresh is scheduled; otherwise the refresh
            // runs on the application dispatcher.
            restoreItem.Finished += (item) => Application.Current?.Dispatcher.InvokeAsync(() => FilesWindow?.RefreshCurrentFolder());
            _fileActivityHandler.AddToQueue(restoreItem);
        }
    }
}
