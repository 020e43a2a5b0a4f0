using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.FileWatch;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.FileActivity.Messages;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Commands.FileWatch
{
    public class StopWatchCommand : WaitableViewModelCommand
    {

        private IMonitorApi _monitorApi;
        private IMessenger _messenger;

        public event EventHandler CanExecuteChanged;

        public StopWatchCommand(IWaitableViewModel filesWindow, IMonitorApi monitorApi, IMessenger messenger) : base(filesWindow)
        {
            _monitorApi = monitorApi;
            _messenger = messenger;
        }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// The parameter is the window's state: a FileWatchWindowState or a
        /// ShareApprovalWorkflowWindowState (both hold the items and the OkTrigger); any other value
        /// fails when its items are read.
        /// </summary>
        public async override Task ExecuteAsync(object parameter)
        {
            var viewModel = parameter as FileWatchWindowState;
            var workflowState = parameter as ShareApprovalWorkflowWindowState;
            var storageItems = viewModel?.StorageItems ?? workflowState?.StorageItems;
            // Items with no tracking id are dropped by OfType<int>, so only items currently
            // tracked go to the delete call.
            var ids = storageItems.Select(t => t.TrackChangesReferenceId).OfType<int>().ToArray();
            var result = await _monitorApi.DeleteMonitorItem(ids);
            // A null result counts as failure, and on failure no view is told and the window stays
            // open.
            if (result?.IsSuccess ?? false)
            {
                // Update the active watch windows items to show we're not watching this item..
                foreach (var item in storageItems)
                {
                    // Built first: its constructor writes the id 0 to the stored item, which the
                    // message below then clears to null.
                    var watchItem = new WatchesItemEx(new DorviVio.Windows.Common.EsTrackChanges.TrackChangesItemInfo { TrackChangesItemId = 0, fileUrl = item.FileUrl }, item);

                    // Work the state of the item to make it NOT active, this updates the explorer windows quickly
                    _messenger.Send(new UpdateStorageItemMessage(item, _item => _item.TrackChangesReferenceId = null, item.Title));

                    // Send a message with our item to update it, this updates the quick access window
                    _messenger.Send(new UpdateMonitorItemMessage(watchItem));
                }

                // Set only after every item has been announced, so the window closes once the
                // other views are updated.
                if (viewModel != null) viewModel.OkTrigger = true; else workflowState.OkTrigger = true;
            }

        }
    }
}
