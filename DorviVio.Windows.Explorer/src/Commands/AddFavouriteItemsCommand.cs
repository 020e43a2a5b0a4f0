/*
 * Queues a favourites-add file activity for the items a command receives. ExecuteAsync takes one
 * StorageItem or a list of objects, wraps a lone item in a new list, shows the select-at-least-one
 * error on null or empty input, and otherwise passes the list to CreateAddToFavouritesTask.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;

namespace DorviVio.Windows.Explorer.Commands
{
    public class AddFavouriteItemsCommand : WaitableFilesViewModelCommand
    {
        IFileActivityHandler _fileActivityHandler;

        public AddFavouriteItemsCommand(IWaitableFilesViewModel viewModel, IFileActivityHandler fileActivityHandler)
            : base(viewModel)
        {
            _fileActivityHandler = fileActivityHandler;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // Both casts run; a StorageItem parameter replaces whatever the list cast gave, and a
            // parameter of any other type leaves files null.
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

            await CreateAddToFavouritesTask(files);
        }

        private async Task CreateAddToFavouritesTask(IList<object> items)
        {
            // The activity item is built and queued on a thread-pool thread; awaiting it keeps the
            // loading flag set by the base Execute until queueing is done.
            await Task.Run(() =>
            {
                MultiItemsFileActivityItem item = new MultiItemsFileActivityItem(items.Cast<StorageItem>().ToList<StorageItem>())
                {
                    Action = FileActivityAction.AddFavouriteItems
                };
                _fileActivityHandler.AddToQueue(item);
            });
        }
    }
}
