/*
 * Keeps the window's notification list, activity queues and failed-item list in step with change
 * events, applying each collection edit through the dispatcher one item at a time and awaiting it
 * before the next. New entries go to index 0, so the newest sits first. An item counts as failed
 * when it is broken, not cancelled, and either not retrying or past three failed attempts.
 * UpdateNotificationsStatus runs once after a batch: always for notifications, and for activity
 * only when the failed list changed.
 */
using System.Collections.Generic;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    public partial class FileActivityWindowState
    {
        private async void OnNotificationChangedAction(IEnumerable<NotificationItem> notifications)
        {
            foreach (var n in notifications)
            {
                await _dispatcher.InvokeAsync(() =>
                {
                    Notifications.Insert(0, n);
                });
            }
            UpdateNotificationsStatus();
        }

        private async void OnNotificationRemovedAction(IEnumerable<NotificationItem> notifications)
        {
            foreach (var n in notifications)
            {
                await _dispatcher.InvokeAsync(() =>
                {
                    Notifications.Remove(n);
                });
            }

            UpdateNotificationsStatus();
        }

        private async void OnFileActivityUploadChangedAction(IEnumerable<FileActivityItem> items)
        {
            // Set inside the dispatcher callbacks and read only after every awaited call has
            // finished.
            var notify = false;
            foreach (var item in items)
            {
                await _dispatcher.InvokeAsync(() =>
                {
                    AllQueue.Insert(0, item);

                    var queue = item.IsSyncAction ? SyncQueue : MyQueue;
                    var minCount = item.IsSyncAction ? SyncMinCount : MyMinCount;

                    queue.Insert(0, item);

                    // Scans from the oldest end and removes only completed items, stopping once
                    // the count falls to minCount, so unfinished items stay even above the limit.
                    // With minCount 2 and [new, done, running, done], both done items go, leaving
                    // [new, running].
                    for (var index = queue.Count - 1; index >= 0 && queue.Count > minCount; index--)
                    {
                        var i = queue[index];

                        if (i.IsCompleted) queue.RemoveAt(index);
                    }

                    if (item.IsBroken && !item.IsCancelled)
                    {
                        // A retrying item enters the list from its fourth failed attempt on.
                        if (!item.IsRetrying || item.FailedAttempts > 3)
                        {
                            if (!FailedItems.Contains(item))
                            {
                                FailedItems.Insert(0, item);

                                notify = true;
                            }
                        }
                    }
                });
            }

            if (notify)
            {
                UpdateNotificationsStatus();
            }
        }

        private async void OnFileActivityUploadRemovedAction(IEnumerable<FileActivityItem> items)
        {
            var notify = false;
            foreach (var item in items)
            {
                await _dispatcher.InvokeAsync(() =>
                {
                    AllQueue.Remove(item);

                    if (item.IsSyncAction) SyncQueue.Remove(item);
                    else MyQueue.Remove(item);

                    // Remove returns true only if the item was listed.
                    notify |= FailedItems.Remove(item);

                });
            }

            if (notify)
            {
                UpdateNotificationsStatus();
            }
        }

        private async void OnFileActivityUploadFactChangedAction(FileActivityTask task)
        {
            var notify = false;
            var item = task.Item;
            await _dispatcher.InvokeAsync(() =>
            {
                if (item.IsBroken && !item.IsCancelled)
                {
                    if (!item.IsRetrying || item.FailedAttempts > 3)
                    {
                        if (!FailedItems.Contains(item))
                        {
                            FailedItems.Insert(0, item);

                            notify = true;
                        }

                        // Returning skips the removal below, which otherwise drops an item that no
                        // longer qualifies, including a broken one still retrying.
                        return;
                    }
                }

                notify = FailedItems.Remove(item);

            });

            if (notify)
            {
                UpdateNotificationsStatus();
            }
        }
    }
}
