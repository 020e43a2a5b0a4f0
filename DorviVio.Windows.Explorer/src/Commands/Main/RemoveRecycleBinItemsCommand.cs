/*
 * Permanently removes the selected recycle-bin items after the user confirms. ExecuteAsync prompts
 * when nothing is selected and asks Yes/No. It then queues a single removal activity for all the
 * items, using the storage name taken from the first item. On completion the activity refreshes
 * the current folder through the dispatcher the command was given.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;
using System.Windows;
using System.Collections.Generic;
using DorviVio.Windows.FileActivity.Interfaces;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Linq;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class RemoveRecycleBinItemsCommand : WaitableViewModelCommand
    {
        private IIsOnlineProvider _isOnlineProvider;
        private readonly Dispatcher _dispatcher;
        private readonly IFileActivityHandler _fileActivityHandler;

        public RemoveRecycleBinItemsCommand(Dispatcher dispatcher, IFileActivityHandler fileActivityHandler, IWaitableFilesViewModel filesWaitable) : base(filesWaitable)
        {
            _isOnlineProvider = filesWaitable as IIsOnlineProvider;
            _dispatcher = dispatcher;
            _fileActivityHandler = fileActivityHandler;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // Every element must be a RecycleBinItem, because Cast throws InvalidCastException
            // otherwise; the names only feed the count check.
            var selectedItems = ((IList<object>)parameter).Cast<RecycleBinItem>().ToList().ConvertAll(s => s.Title + (s.IsFolder ? "/" : ""));

            if (selectedItems.Count == 0)
            {
                await ShowMessageBoxAsync(StringAssets("SelectToRemove"), StringAssets("RemoveFile"));
                return;
            }

            if (await ShowMessageBoxAsync(StringAssets("AreYouSureRemove"), StringAssets("RemoveFile"), MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            // One activity removes the whole selection on the drive the items come from; the view
            // is reloaded when it has finished.
            var recycleBinItems = ((IList<object>)parameter).Cast<RecycleBinItem>().ToList();
            // The empty-selection check above guarantees that a first item exists. Only its
            // storage name is kept and the path is discarded.
            recycleBinItems[0].GetStorageItemPath(out _, out string storageName);
            var removeItem = new RemoveRecycleBinItemsFileActivityItem
            {
                RecycleBinItems = recycleBinItems,
                StorageName = storageName,
                Action = FileActivityAction.RemoveFromRecycleBin
            };
            // InvokeAsync runs the refresh on the stored dispatcher's thread. Nothing is refreshed
            // when the view model is not an IWaitableFilesViewModel.
            removeItem.Finished += (item) => _dispatcher.InvokeAsync(() => (ViewModel as IWaitableFilesViewModel)?.RefreshCurrentFolder());
            _fileActivityHandler.AddToQueue(removeItem);
        }
    }
}
