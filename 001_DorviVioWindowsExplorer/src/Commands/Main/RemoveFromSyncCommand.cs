using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DorviVio.Windows.Common;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Sync.Interfaces;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Command that removes items from sync; it keeps the dispatcher for running work on the UI
    /// thread.
    /// </summary>
    public class RemoveFromSyncCommand : WaitableViewModelCommand
    {
        private readonly Dispatcher _dispatcher;
        private readonly IFileActivityHandler _fileActivityHandler;

        public RemoveFromSyncCommand(Dispatcher dispatcher, IFileActivityHandler fileActivityHandler, IWaitableViewModel window)
            : base(window)
        {
            _fileActivityHandler = fileActivityHandler;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// After the user confirms, the selected storage items go to one remove-from-sync activity
        /// (RemoveFromSyncTask), which deletes their local copies and sync records.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            var items = (parameter as IEnumerable<object>)?.OfType<StorageItem>().ToList() ?? new List<StorageItem>();
            if (parameter is StorageItem storageItem)
            {
                items.Add(storageItem);
            }

            if (items.Count == 0)
            {
                return;
            }

            var titles = string.Join("\n - ", items.Select(i => i.Title + (i is FolderItem ? "/" : "")));
            var answer = await _dispatcher.InvokeAsync(() => View.ShowMessageBox($"Are you sure to remove from sync (the local copies are deleted):\n - {titles}", MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No));
            if (answer != MessageBoxResult.Yes)
            {
                return;
            }

            var syncItem = new MultiItemsFileActivityItem(items) { Action = FileActivityAction.RemoveFromSync };
            await Task.Run(() => _fileActivityHandler.AddToQueue(syncItem));
        }
    }
}
