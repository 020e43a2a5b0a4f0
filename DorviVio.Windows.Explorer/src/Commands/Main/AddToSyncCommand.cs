/*
 * Queues the storage items passed as the command parameter as one add-to-sync file activity, after
 * an optional confirmation. Execution goes through the WaitableViewModelCommand base, which also
 * supplies the helpers that extract the items and ask for confirmation. The dispatcher is kept for
 * that confirmation, and the queueing runs on a worker thread.
 */
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using NLog.Fluent;
using System.Threading.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.Interfaces;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class AddToSyncCommand : WaitableViewModelCommand
    {
        private Dispatcher _dispatcher;
        private IFileActivityHandler _fileActivityHandler;

        /// <summary>
        /// When true, the confirmation is skipped and the items are queued right away.
        /// </summary>
        public bool IsSkipPrompt { get; set; }

        public AddToSyncCommand(Dispatcher dispatcher, IFileActivityHandler fileActivityHandler, IWaitableViewModel window) : base(window)
        {            
            _fileActivityHandler = fileActivityHandler;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// The selected storage items go to one add-to-sync activity (AddToSyncTask), after the
        /// user confirms unless the prompt is skipped.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            var items = StorageItemsOf(parameter);
            // An empty selection returns before any prompt, so the user is never asked about
            // nothing.
            if (items.Count == 0)
            {
                return;
            }

            // A declined confirmation returns here, and nothing is queued.
            if (!IsSkipPrompt && !await ConfirmItemsAsync(_dispatcher, "Are you sure to sync", items))
            {
                return;
            }

            // All selected items go into one MultiItemsFileActivityItem, not one activity per
            // item.
            var syncItem = new MultiItemsFileActivityItem(items) { Action = FileActivityAction.AddToSync };
            // AddToQueue runs through Task.Run, so the calling thread is not blocked while the
            // item is queued.
            await Task.Run(() => _fileActivityHandler.AddToQueue(syncItem));
        }
    }
}
