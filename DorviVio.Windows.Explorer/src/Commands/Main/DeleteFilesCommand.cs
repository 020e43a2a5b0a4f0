/*
 * Deletes the storage items selected in the files view after the user confirms, skipping any item
 * whose root storage is a user backup. ExecuteAsync shows a prompt when nothing deletable is
 * selected, asks for Yes/No confirmation, and passes the remaining items to CreateDeleteFilesTask.
 * That method queues one delete activity per item on the file activity handler from a thread-pool
 * task. When an activity finishes, a message goes through the messenger so listeners can drop the
 * deleted item. The two static helpers inspect a selection for nested lists.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Interfaces;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class DeleteFilesCommand : WaitableFilesViewModelCommand
    {
        private IIsOnlineProvider _isOnlineProvider;
        private readonly IFileActivityHandler _fileActivityHandler;
        private Dispatcher _dispatcher;
        private IMessenger _messenger;

        public DeleteFilesCommand(Dispatcher dispatcher, IWaitableFilesViewModel filesWaitable, IFileActivityHandler fileActivityHandler, IMessenger messenger) : base(filesWaitable)
        {
            _dispatcher = dispatcher;
            // Null when the view model does not implement IIsOnlineProvider.
            _isOnlineProvider = filesWaitable as IIsOnlineProvider;
            _fileActivityHandler = fileActivityHandler;
            _messenger = messenger;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // An item counts as a backup only when the whole Root.StorageInfo chain is non-null
            // and IsUserBackup is true; any missing link counts as not a backup. Folders get a
            // trailing slash, so a folder "Docs" becomes "Docs/". Only the count of this list is
            // used below.
            var selectedItems = ((IList<object>)parameter).Where(i => !((i as StorageItem)?.Root?.StorageInfo?.IsUserBackup ?? false)).Select(s => (s as StorageItem).Title + (s is FolderItem ? "/" : "")).ToList();

            if (selectedItems.Count == 0)
            {
                await ShowMessageBoxAsync(StringAssets("SelectToDelete"), StringAssets("DeleteFile"));
                return;
            }


            // Answering No ends the command with nothing queued.
            if (await ShowMessageBoxAsync(StringAssets("AreYouSureDelete"), StringAssets("DeleteFile"), MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            // Only items outside a user backup root are queued, matching the count above.
            await CreateDeleteFilesTask(((IList<object>)parameter).Where(i => !((i as StorageItem)?.Root?.StorageInfo?.IsUserBackup ?? false)).ToList());
        }

        private async Task CreateDeleteFilesTask(IList<object> items)
        {
            await Task.Run(() =>
            {
                items.ToList().ForEach(i =>
                {
                    StorageItem storageItem = i as StorageItem;
                    // Each item gets its own activity, marked as a delete.
                    FileActivityItem deleteItem = new FileActivityItem(storageItem)
                    {
                        Action = FileActivityAction.Delete
                    };

                    // The handler is declared before it is assigned so the lambda can refer to
                    // itself and unsubscribe after the first Finished event.
                    Action<FileActivityItem> handler = null;
                    handler = (item) =>
                    {
                        // Sends the item captured for this iteration, with the delete tag, so
                        // listeners know to remove it.
                        _messenger.Send(new DorviVio.Windows.FileActivity.Messages.UpdateStorageItemMessage(storageItem, null, "___DELETE_STORAGE_ITEM___"));
                        deleteItem.Finished -= handler;
                    };
                    deleteItem.Finished += handler;

                    _fileActivityHandler.AddToQueue(deleteItem);
                });
            });
        }
        /// <summary>
        /// Returns the last element of the selection that is itself an IList&lt;object&gt; with at
        /// least one element, or null if there is none. Each such list's elements are cast to T, so
        /// an element that is not a T throws InvalidCastException. For a selection [a, [x, y], []]
        /// the result is [x, y].
        /// </summary>
        private static IList<object> GetParams<T>(IList<object> selectedItems)
        {
            IList<object> result = null;

            foreach (var item in selectedItems)
            {

                var lst = item as IList<object>;
                var paramList = item is IList<object> ? lst.Cast<T>().ToList() : null;

                if (paramList != null && paramList.Count > 0)
                    result = item as IList<object>;

            }

            return result;
        }

        /// <summary>
        /// Returns true as soon as one element is a non-empty IList&lt;object&gt;; a non-list
        /// element gives a null count, which compares as false.
        /// </summary>
        private static bool CheckForParams(IList<object> selectedItems)
        {
            bool result = false;

            foreach (var item in selectedItems)
            {

                var lst = item as IList<object>;

                if (lst?.Count > 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
