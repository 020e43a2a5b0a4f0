/*
 * Saves the watch (track-changes) settings chosen in a dialog for one or more storage items. It
 * reads the checked actions and the selected notification and track types, and collects each
 * item's path. It creates a new monitor when no tracking info exists yet. Otherwise it updates the
 * first existing entry if its settings differ, and skips the server call when nothing changed. On
 * success, each item gets its tracking reference id and a refreshed monitor entry through
 * messenger messages, and then the dialog's OkTrigger is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.FileWatch;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Commands.FileWatch
{
    public class FileWatchCommand : WaitableViewModelCommand
    {
        private IMonitorApi _monitorApi;
        private IMessenger _messenger;
        
        public FileWatchCommand(IWaitableViewModel filesWindow, IMonitorApi monitorApi, IMessenger messenger) : base(
            filesWindow)
        {
            _monitorApi = monitorApi;
            _messenger = messenger;
        }

        public event System.EventHandler? CanExecuteChanged;
        /// <summary>
        /// This CanExecute always returns true, so the command is never disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            if (parameter is FileWatchWindowState windowState)
            {
                var actions = windowState.WatchActions.Where(a => a.IsChecked).Select(a 
                    => (TrackChangesItemAction)a.Value).ToArray();
                // SelectedIndex indexes the list of member values, so an index of -1 (no
                // selection) throws ArgumentOutOfRangeException.
                var notifyType = (TrackChangesNotificationType)windowState.NotificationTypes.Members.Select(m 
                    => m.Value).ToList()[windowState.NotificationTypes.SelectedIndex];
                var type = (TrackChangesType)windowState.TrackTypes.Members.Select(m 
                    => m.Value).ToList()[windowState.TrackTypes.SelectedIndex];
                List<string> paths = [];
                string path;
                // After the loop, this holds the display name of the last storage item, or null
                // when there are none; only that name is passed when a monitor is created.
                string? displayName = null;
                foreach (var storageItem in windowState.StorageItems)
                {
                    storageItem.GetStorageItemPath(out path, out displayName);
                    paths.Add(path);
                }

                var actionResult = default(DorviVio.Windows.Common.SoapResults.SoapResult);
                if (windowState.TrackInitInfo.Count < 1)
                {
                    actionResult = await _monitorApi.CreateMonitor(displayName, paths, actions, notifyType, 
                        type);
                }
                else
                {
                    var info = windowState.TrackInitInfo[0];
                    var actionFlag = 0;
                    // The actions are compared by ORing their values into a flag, so order and
                    // duplicates don't count. For example, actions with values 1 and 4 give 5 in
                    // either order.
                    new List<TrackChangesItemAction>(info.Actions).ForEach(a => actionFlag |= (int)a);
                    var actionFlag2 = 0;
                    new List<TrackChangesItemAction>(actions).ForEach(a => actionFlag2 |= (int)a);
                    if (actionFlag != actionFlag2 || 
                        info.NotificationType != notifyType || 
                        info.TrackType != type)
                    {
                        // The first entry is edited in place, and then the whole TrackInitInfo
                        // list is sent to the server.
                        info.Actions = actions;
                        info.NotificationType = notifyType;
                        info.TrackType = type;
                        actionResult = await _monitorApi.UpdateMonitorItems(windowState.TrackInitInfo.ToArray());
                    }
                    else
                    {
                        // When nothing changed, a local result with ErrorCode 0 is built instead
                        // of making a server call.
                        actionResult = new DorviVio.Windows.Common.SoapResults.SoapResult { ErrorCode = 0};
                    }
                }

                if (actionResult?.IsSuccess == true)
                {
                    TrackChangesItemInfo? itemInfo = null;
                    foreach (var item in windowState.StorageItems)
                    {
                        // The cast only succeeds when the result carries a list of
                        // TrackChangesItemInfo; otherwise itemInfo is null. A match is found by
                        // comparing fileUrl with the item's FileUrl.
                        itemInfo = (actionResult as DorviVio.Windows.Common.SoapResults.SoapResult<IEnumerable<TrackChangesItemInfo>>)
                            ?.Result?.FirstOrDefault(t => t.fileUrl.Equals(item.FileUrl));
                        // The ??= operator sets the reference id only when the item does not have
                        // one already.
                        _messenger.Send(new UpdateStorageItemMessage(item,
                            _item => _item.TrackChangesReferenceId ??= itemInfo?.TrackChangesItemId, item.Title));
                        var watchesItem = new WatchesItemEx(itemInfo, item);
                        _messenger.Send(new UpdateMonitorItemMessage(watchesItem));
                    }

                    // OkTrigger is set only after success, so a failed create or update leaves the
                    // dialog open.
                    windowState.OkTrigger = true;
                }
            }
        }
    }
}
