/*
 * Queues a favourites-delete file activity. ExecuteAsync checks the parameter the same way as the
 * add command, then turns the entries into StorageItems, either as they are or rebuilt from
 * FavouriteItemEx rows, and CreateRemoveFavouritesTask wraps them in one
 * MultiItemsFileActivityItem queued to the handler on a thread-pool thread.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Commands
{
    public class DeleteFavouriteItemsCommand : WaitableFilesViewModelCommand
    {
        IFileActivityHandler _fileActivityHandler;

        public DeleteFavouriteItemsCommand(IWaitableFilesViewModel viewModel, IFileActivityHandler fileActivityHandler)
            : base(viewModel)
        {
            _fileActivityHandler = fileActivityHandler;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            StorageItem fileItem = parameter as StorageItem;
            IList<object> files = parameter as IList<object>;

            if (fileItem != null)
            {
                files = new List<object>();
                files.Add(fileItem);
            }

            if (files == null || files.Count == 0)
            {
                View.ShowMessageBox(LocaleStrings.Instance.StringErrorSelectAtLeastOneFileFolder);
                return;
            }

            List<StorageItem> items = null;

            // Only the first entry is tested, so the whole list is taken to be of one kind:
            // StorageItems are cast directly, and anything else is read as FavouriteItemEx.
            if (files[0] is StorageItem)
                items = files.ToList().ConvertAll(s => s as StorageItem);
            else
                items = files.ToList().ConvertAll(s => s as FavouriteItemEx).ConvertAll(f =>
                {
                    // The rebuilt item takes its name from Title, keeps FavoriteId and maps URL to
                    // FileUrl; no other fields are copied.
                    return new StorageItem(f.Title)
                    {
                        FavoriteId = f.FavoriteId,
                        FileUrl = f.URL
                    };
                });

            await CreateRemoveFavouritesTask(items);
        }

        private async Task CreateRemoveFavouritesTask(IList<StorageItem> items)
        {
            await Task.Run(() =>
            {
                // ToList gives the activity item its own list rather than the caller's.
                MultiItemsFileActivityItem item = new MultiItemsFileActivityItem(items.ToList())
                {
                    Action = FileActivityAction.DeleteFavouriteItems
                };
                _fileActivityHandler.AddToQueue(item);
            });
        }
    }
}
