/*
 * Clears the selected history entries by queuing one clear-history activity for all of them, then
 * refreshes the current folder of the files window. The selection arrives as the command
 * parameter, and every item in it is expected to be a HistoryFileInfoEx.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Commands.History
{
    public class ClearHistoryItemsCommand : WaitableFilesViewModelCommand
    {

        private IFileActivityHandler _fileActivityHandler;
        public ClearHistoryItemsCommand(IWaitableFilesViewModel viewModel, IFileActivityHandler fileActivityHandler) : base(viewModel)
        {
            _fileActivityHandler = fileActivityHandler;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            var fileInfoExItems = parameter as IList<object>;
            // An absent or empty selection only shows an error and queues nothing.
            if (fileInfoExItems == null || fileInfoExItems.Count == 0)
            {
                View.ShowMessageBox(LocaleStrings.Instance.StringErrorSelectAtLeastOneFileFolder);
                return;
            }

            var items = fileInfoExItems.Cast<object>().ToList().
                ConvertAll(s => s as DorviVio.Windows.Explorer.ViewModel.QuickAccess.HistoryFileInfoEx).
                ConvertAll(f => new StorageItem(f.Title) { FavoriteId = f.HistoryFileInfo.HistoryItemId });
            await CreateClearHistoryTask(items);

            // Skipped when there is no files window.
            FilesWindow?.RefreshCurrentFolder();
        }

        public async Task CreateClearHistoryTask(IList<StorageItem> items)
        {
            // Queues the item on a thread-pool thread, so the await finishes once AddToQueue
            // returns.
            await Task.Run(() =>
            {
                // All selected items go into a single activity item rather than one per entry.
                var item = new MultiItemsFileActivityItem(items.Cast<StorageItem>().ToList())
                {
                    Action = FileActivityAction.ClearHistoryItems
                };

                _fileActivityHandler.AddToQueue(item);
            });
            
        }
    }
}
