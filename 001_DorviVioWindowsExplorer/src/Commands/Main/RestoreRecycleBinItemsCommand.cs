using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;
using System.Windows;
using System.Collections.Generic;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Sync.Interfaces;
using System.Linq;
using MvvmLight.Messaging;
using System.Threading.Tasks;
using DorviVio.Windows.Explorer.Windows;
using System;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Restores recycle-bin items; the selection is checked and connectivity is confirmed here.
    /// </summary>
    public class RestoreRecycleBinItemsCommand : WaitableFilesViewModelCommand
    {
        private IIsOnlineProvider _isOnlineProvider;
        private readonly IFileActivityHandler _fileActivityHandler;
        private IEnumerable<RecycleBinItem> _selectedItems;

        public RestoreRecycleBinItemsCommand(IFileActivityHandler fileActivityHandler, IWaitableFilesViewModel filesWaitable) : base(filesWaitable)
        {
            _isOnlineProvider = filesWaitable as IIsOnlineProvider;
            _fileActivityHandler = fileActivityHandler;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // Called before the selection is read, so the idle check comes before any dialog.
            EnsureIdle();

            // The titles are only counted; a folder gets a trailing slash, and user-backup items
            // are excluded, so a backup-only selection shows the prompt.
            var selectedItems = ((IList<object>)parameter)
                .Where(i => !((i as StorageItem)?.Root?.StorageInfo?.IsUserBackup ?? false))
                .Select(s => (s as StorageItem).Title + (s is FolderItem ? "/" : ""))
                .ToList();

            if (selectedItems.Count == 0)
            {
                await Application.ShowMessageBoxAsync(StringAssets("SelectToRestore"), StringAssets("RestoreItem"));
                return;
            }

            // Connectivity is checked only after a non-empty selection has been confirmed.
            await EnsureNetworkConnectedAsync(_isOnlineProvider);
        }
    }
}
