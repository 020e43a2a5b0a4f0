/*
 * Removes the selected storage items from sync. It asks the user to confirm, then queues one
 * activity covering all of them.
 */
using System.Threading.Tasks;
using System.Windows.Threading;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Sync.Interfaces;

namespace DorviVio.Windows.Explorer.Commands.Main
{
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
            var items = StorageItemsOf(parameter);
            // StorageItemsOf and ConfirmItemsAsync come from the base class. An empty selection
            // returns before any prompt is shown.
            if (items.Count == 0 || !await ConfirmItemsAsync(_dispatcher, "Are you sure to remove from sync (the local copies are deleted)", items))
            {
                return;
            }

            var syncItem = new MultiItemsFileActivityItem(items) { Action = FileActivityAction.RemoveFromSync };
            // Only the enqueue call runs on the thread pool. The removal itself is left to the
            // handler's queue.
            await Task.Run(() => _fileActivityHandler.AddToQueue(syncItem));
        }
    }
}
