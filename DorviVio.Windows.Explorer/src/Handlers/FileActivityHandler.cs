/*
 * Keeps a queue of file activity items and turns each one into a running FileActivityTask,
 * limiting how many queued tasks run at once. Callers add items through AddToQueue, which rejects
 * or replaces duplicates. The collection's change events subscribe to each item's Status and raise
 * TaskAdded, TaskRemoved and TaskStatusChanged. A background thread starts only once an
 * AppInitializingStateChanged message reports initialized; it polls the queue, picks the next
 * eligible item by network state, pause counters and priority, resolves a task type from the
 * Autofac scope and starts it on a long-running task. Finished tasks either chain into the item's
 * next action or leave _tasks, and an hourly timer trims old entries. Pause and sync-pause are
 * reference counts, so each Pause or PauseSync needs a matching Resume or ResumeSync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Autofac;
using GalsaRio.Common.Collections;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Exceptions.FileActivity;
using DorviVio.Windows.Explorer.Messages.App;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.Tasks.History;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Attributes;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Exceptions.FileActivity;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Timers;
using FAITM = DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Handlers
{
    /// <summary>
    /// Property change notification is woven in by the PostSharp and Fody attributes. Members
    /// marked DoNotNotify and IgnoreAutoChangeNotification are left out of it, such as the computed
    /// queue views and the pause flags. StartTask hands this handler to items as their
    /// IIsOnlineProvider.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileActivityHandler : DorviVio.Windows.FileActivity.Interfaces.IIsOnlineProvider, DorviVio.Windows.Sync.Interfaces.IFileActivityHandler
    {
        /// <summary>
        /// Lifetime scope used by GetTaskForItem to resolve task types, passing the item as a typed
        /// constructor parameter.
        /// </summary>
        private Autofac.ILifetimeScope Container { get; set; }

        /// <summary>
        /// Paused while pausedCounter is above zero. The private setter counts rather than stores:
        /// true increments and false decrements. Two Pause calls followed by one Resume leave the
        /// counter at 1, so the queue stays paused. Interlocked keeps the count consistent when
        /// Pause and Resume run on different threads.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsPaused
        {
            get
            {
                bool result = (Interlocked.Read(ref pausedCounter) > 0);
                return result;
            }
            private set
            {
                if (value)
                {
                    Interlocked.Increment(ref pausedCounter);
                }
                else
                {
                    Interlocked.Decrement(ref pausedCounter);
                }
            }
        }

        /// <summary>
        /// Same counting scheme as IsPaused, over syncPausedCounter. It holds back only sync
        /// actions, in GetNextQueueItem and GetNextRetryItem, while other items keep starting.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsSyncPaused
        {
            get
            {
                bool result = (Interlocked.Read(ref syncPausedCounter) > 0);
                return result;
            }
            private set
            {
                if (value)
                {
                    Interlocked.Increment(ref syncPausedCounter);
                }
                else
                {
                    Interlocked.Decrement(ref syncPausedCounter);
                }
            }
        }

        /// <summary>
        /// CHECK_START_ERROR_DELAY_MIN serves both as the 10 ms gap between batch additions and as
        /// the 10-iteration limit in RemoveFromQueue. STEP is the 500 ms poll in RemoveFromQueue
        /// and the short sleep of the queue thread after it starts a task.
        /// </summary>
        private const int CHECK_START_ERROR_DELAY_MIN = 10;
        private const int CHECK_START_ERROR_DELAY_MAX = 10000;
        private const int CHECK_START_ERROR_DELAY_STEP = 500;

        /// <summary>
        /// Raises Elapsed once per QUEUE_CLEANUP_INTERVAL, which is one hour. The constructor
        /// starts it independently of initialization.
        /// </summary>
        private System.Timers.Timer _queueCleanupTimer = new System.Timers.Timer(QUEUE_CLEANUP_INTERVAL.TotalMilliseconds);
        /// <summary>
        /// Limits used by QueueCleanupTimer_Elapsed: completed items older than a day are dropped,
        /// then the list is cut back to 3000 entries.
        /// </summary>
        private static readonly int MAX_ITEM_COUNT_IN_LIST = 3000;
        private static readonly TimeSpan MAX_ITEM_LIFETIME_IN_LIST = TimeSpan.FromDays(1);

        private static readonly TimeSpan QUEUE_CLEANUP_INTERVAL = TimeSpan.FromHours(1);

        /// <summary>
        /// Created in the constructor but started only by AppInitializingStateChangedHandler. As a
        /// background thread it does not keep the process alive.
        /// </summary>
        private readonly Thread _queueThread;

        /// <summary>
        /// Single store of all items, in insertion order, which GetNextQueueItem and the cleanup
        /// trim both rely on. Its CollectionChanged drives the item subscriptions and the TaskAdded
        /// and TaskRemoved events.
        /// </summary>
        private ConcurrentObservableCollection<FAITM> _queue = new ConcurrentObservableCollection<FAITM>();
        /// <summary>
        /// Cap on concurrently running tasks whose UseQueue is true. Tasks with UseQueue false do
        /// not count toward it. High-priority items passed explicitly to CheckStartTaskForNextItem
        /// bypass it.
        /// </summary>
        public int MaxTasks = 3;
        public bool IsOnline { get; private set; }

        public bool IsInitialized { get; private set; }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public IReadOnlyCollection<FAITM> QueueItems => _queue.ToReadOnlyCollection();

        /// <summary>
        /// Tasks that have been started and not yet removed in Task_Finished. StartNewTaskForItem
        /// checks it so an item does not get a second task while one is tracked.
        /// </summary>
        private ConcurrentList<FileActivityTask> _tasks = new ConcurrentList<FileActivityTask>();

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public IReadOnlyCollection<FileActivityTask> TaskItems => _tasks.ToReadOnlyCollection();

        /// <summary>
        /// Built with ToList, so each read returns a separate list of unfinished file-watcher sync
        /// items rather than a live view.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public IReadOnlyCollection<FileActivitySyncItem> FSWQueueItems => _queue.Where(item => item is FileActivityFSWSyncItem && !item.IsFinished).Cast<FileActivitySyncItem>().ToList().AsReadOnly();

        /// <summary>
        /// Computed by scanning the queue on every read; IsAnySyncTaskRunning adds the IsSyncAction
        /// filter.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsAnyTaskRunning => QueueItems.Any(item => item.IsProgress);

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsAnySyncTaskRunning => QueueItems.Any(item => item.IsProgress && item.IsSyncAction);

        private OpenedFilesHandler _openedFilesHandler;
        private CommonService _commonService;

        /// <summary>
        /// Raised for every item added to or removed from the queue. This includes the
        /// remove-then-add that moves a due retry item to the end.
        /// </summary>
        public event Action<IEnumerable<FAITM>> TaskAdded;

        public event Action<IEnumerable<FAITM>> TaskRemoved;

        /// <summary>
        /// Raised each time an item's Status changes, and once on addition for items that are
        /// already InQueue.
        /// </summary>
        public event Action<FAITM> TaskStatusChanged;

        public event Action<FileActivityTask> TaskStarted;

        public event Action<FileActivityTask> TaskFinished;

        /// <summary>
        /// Wires up the queue change handler, the messenger registrations and the cleanup timer
        /// before the queue thread ever runs. Network status goes through Messenger.Default. The
        /// sync, removal, initialization and file-watcher messages come through the injected
        /// messenger.
        /// </summary>
        [Log]
        public FileActivityHandler(OpenedFilesHandler openedFilesHandler, CommonService commonService, Autofac.ILifetimeScope container, IMessenger messenger)
        {
            // LongRunning hints the default scheduler to give each ProcessMain started by
            // StartTask its own thread instead of a pool thread.
            taskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.LongRunning, TaskContinuationOptions.LongRunning, TaskScheduler.Default);
            _openedFilesHandler = openedFilesHandler;
            _commonService = commonService;
            Container = container;

            _queue.CollectionChanged += Queue_CollectionChanged;

            _queueThread = new Thread(FAQueueThread);
            _queueThread.IsBackground = true;

            Messenger.Default.Register<NetworkStatusChangedMessage>(this, NetworkStatusChangedMessageHandler);
            // Asks for the current status with the handler as the callback, so IsOnline can be set
            // right away instead of waiting for the next status change.
            Messenger.Default.Send(new GetNetworkStatusMessage(NetworkStatusChangedMessageHandler));

            messenger.Register<CheckCanSyncFileMessage>(this, CheckCanSyncFileHandler);
            messenger.Register<CheckCanRemoveFileMessage>(this, CheckCanRemoveUnsyncedFileHandler);
            messenger.Register<AppInitializingStateChanged>(this, AppInitializingStateChangedHandler);
            messenger.Register<FileSystemWatcherMessage>(this, FSWMessageHandler);

            _queueCleanupTimer.Elapsed += QueueCleanupTimer_Elapsed;
            _queueCleanupTimer.Start();
        }

        /// <summary>
        /// Runs on each timer tick. Removals go through _queue.Remove, so each one raises
        /// TaskRemoved and detaches the item. Example: with 3200 entries left after the age pass,
        /// the first 200 in queue order are removed, whatever their status.
        /// </summary>
        private void QueueCleanupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Cutoff is now minus one day. Only completed items whose EndTime is before it are
            // dropped; items without an EndTime stay.
            var minTime = DateTime.Now.Subtract(MAX_ITEM_LIFETIME_IN_LIST);

            QueueItems.Where(item => item.IsCompleted && item.EndTime.HasValue && item.EndTime.Value < minTime)
                   .ToList()
                   .ForEach(item =>
                   {
                       _queue.Remove(item);
                   });

            if (QueueItems.Count > MAX_ITEM_COUNT_IN_LIST)
            {
                // Take follows queue order, so the earliest-added entries go first. A retry item
                // moved to the end by CheckStartTaskForNextItem counts as newer.
                QueueItems.Take(QueueItems.Count - MAX_ITEM_COUNT_IN_LIST)
                       .ToList()
                       .ForEach(item =>
                       {
                           _queue.Remove(item);
                       });
            }
        }

        /// <summary>
        /// Answers whether a relative path may be synced by running the removal check on its full
        /// path under RootPath. The incoming IsCanSync seeds IsCanRemove, so a caller's false stays
        /// false. The result is copied back into IsCanSync.
        /// </summary>
        [Log]
        private void CheckCanSyncFileHandler(CheckCanSyncFileMessage m)
        {
            try
            {
                var message = new CheckCanRemoveFileMessage(Path.Combine(_commonService.RootPath, m.RelativePath))
                {
                    IsCanRemove = m.IsCanSync,
                    FileActivityItem = m.FileActivityItem
                };
                CheckCanRemoveUnsyncedFileHandler(message);

                m.IsCanSync = message.IsCanRemove;
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }

        /// <summary>
        /// Can only clear IsCanRemove, never set it, because the flag is ANDed with "not opened"
        /// and "not queued". The message's FileActivityItem is excluded from the queue check, so an
        /// item asking about its own file does not block itself.
        /// </summary>
        [Log]
        private void CheckCanRemoveUnsyncedFileHandler(CheckCanRemoveFileMessage m)
        {
            try
            {
                m.IsCanRemove &= !_openedFilesHandler.IsExistsOpenedFile(m.FullName);
                Logger.Debug(m.ToString());
                m.IsCanRemove &= !IsExistsQueuedFile(m.FullName, m.FileActivityItem);
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }

        /// <summary>
        /// True when an unfinished item other than item has a LocalPath equal to fullName or below
        /// it. The backslash appended before the prefix test keeps siblings apart: for C:\A, both
        /// C:\A and C:\A\b.txt match, but C:\AB does not. Case is ignored using the current
        /// culture.
        /// </summary>
        private bool IsExistsQueuedFile(string fullName, FAITM item = null)
        {
            var fullPathWithSlash = fullName;
            if (!fullPathWithSlash.EndsWith(@"\"))
                fullPathWithSlash += @"\";
            return QueueItems.FirstOrDefault(i => !i.IsFinished && i != item && i.LocalPath != null && (i.LocalPath.Equals(fullName, StringComparison.CurrentCultureIgnoreCase) || i.LocalPath.StartsWith(fullPathWithSlash, StringComparison.CurrentCultureIgnoreCase))) != null;
        }

        /// <summary>
        /// Plain prefix test on LocalPath, applied only to sync actions in progress. Entries with a
        /// null or empty LocalPath are skipped.
        /// </summary>
        public bool IsFolderSyncTaskRunning(string path)
        {
            return QueueItems.Any(i => i.IsSyncAction && i.IsProgress && !string.IsNullOrEmpty(i.LocalPath) && i.LocalPath.StartsWith(path, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Gate on starting sync items, read and written under a lock on this handler. File-watcher
        /// messages set it, and it is forced true when the network comes back online. While it is
        /// false, GetNextQueueItem skips sync items and StartTask refuses them.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        private bool IsCanStartSyncTask
        {
            get
            {
                lock (this)
                {
                    return _isCanStartFSWTask;
                }
            }
            set
            {
                lock (this)
                {
                    _isCanStartFSWTask = value;
                }
            }
        }
        private bool _isCanStartFSWTask = true;

        private void FSWMessageHandler(FileSystemWatcherMessage message)
        {
            // Only the flag matters here; the gate takes effect on the next queue scan.
            IsCanStartSyncTask = message.IsCanStartTask;
            Task.Run(async () =>
            {
                await Task.Delay(100);
            });
        }

        private void AppInitializingStateChangedHandler(AppInitializingStateChanged message)
        {
            var oldValue = IsInitialized;
            IsInitialized = message.IsInitialized;

            // The queue thread is started only on the first transition to initialized. A later
            // false-then-true transition leaves the already started thread running.
            if (oldValue != IsInitialized && IsInitialized && (_queueThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
            {
                _queueThread.Start();
            }
        }

        /// <summary>
        /// Only an offline-to-online transition touches the sync gate. It is set true so that sync
        /// items queued during the outage can start. Going offline leaves the gate as it is.
        /// </summary>
        private void NetworkStatusChangedMessageHandler(NetworkStatusChangedMessage message)
        {
            var oldValue = IsOnline;
            IsOnline = message.IsAvailable;

            if (oldValue != IsOnline && IsOnline)
            {
                IsCanStartSyncTask = true;
            }
        }

        /// <summary>
        /// Adds one item after duplicate checks, throwing FileAlreadyOpenedException or
        /// FileAlreadyInQueueException instead of adding. The queue thread picks up the added item
        /// later; nothing is started here.
        /// </summary>
        public void AddToQueue(FAITM item)
        {
            var url = item.StorageItem?.FileUrl ?? "";
            var path = item.LocalPath ?? "";
            // The opened-file match needs both URL and local path to agree, ignoring case; null
            // values are compared as empty strings.
            var openfile = _openedFilesHandler.OpenedItems.FirstOrDefault(of => url.Equals(of.OpenedFileInfo.FileUrl, StringComparison.InvariantCultureIgnoreCase) && path.Equals(of.OpenedFileInfo.LocalPath, StringComparison.InvariantCultureIgnoreCase));

            if (item.Action == FileActivityAction.Open || item.Action == FileActivityAction.OpenWithDelta)
            {
                if (openfile != null)
                {
                    throw new FileAlreadyOpenedException();

                }
            }

            // An existing entry blocks a new one only while it is active for the same URL, local
            // path and action name. Active means InQueue or Processing, a Waiting Download or
            // Open, or a Paused Upload. Comparisons ignore case, and a null URL or path is
            // compared as an empty string.
            var existItem = QueueItems.FirstOrDefault(qi =>
                        url.Equals(qi.StorageItem?.FileUrl, StringComparison.InvariantCultureIgnoreCase)
                        && path.Equals(qi.LocalPath, StringComparison.InvariantCultureIgnoreCase)
                        && qi.ActionName == item.ActionName
                        && (qi.Status is (FileActivityStatus.InQueue or FileActivityStatus.Processing) || (qi.Action is (FileActivityAction.Download or FileActivityAction.Open) && qi.Status == FileActivityStatus.Waiting) || (qi.Action == FileActivityAction.Upload && qi.Status == FileActivityStatus.Paused))
                    );
            // An incomplete Upload or Close for the same file is replaced instead of rejected.
            // A running task is cancelled and removes its own entry when it finishes. A task that
            // is not running is cancelled and removed immediately.
            if (existItem != null
                && (existItem.Action == FileActivityAction.Upload || existItem.Action == FileActivityAction.Close)
                && !existItem.IsCompleted)
            {
                try
                {
                    var t = TaskItems.FirstOrDefault(t => t.Item == existItem);
                    if (t != null && existItem.IsProgress)
                    {
                        t.Finished += Task_Finished_SelfRemove;
                        t.Cancel();
                    }
                    else
                    {
                        existItem.Status = FileActivityStatus.Cancelled;
                        _queue.Remove(existItem);
                    }

                    // Close flags are OR-merged into the new item, so a modification, save-as
                    // or checkout recorded by the replaced close is not lost.
                    if (existItem.Action == FileActivityAction.Close)
                    {
                        var ci = item.Parameters as CloseFileParameters;
                        var ce = existItem.Parameters as CloseFileParameters;
                        ci.IsModified = ci.IsModified || ce.IsModified;
                        ci.IsSavedAs = ci.IsSavedAs || ce.IsSavedAs;
                        ci.WasCheckedOut = ci.WasCheckedOut || ce.WasCheckedOut;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
                finally
                {
                    // Clearing existItem in finally means the replacement path always reaches
                    // _queue.Add. This holds even when cancelling the old entry or merging its
                    // flags threw and was only logged as a warning.
                    existItem = null;
                }
            }
            if (existItem != null)
            {
                throw new FileAlreadyInQueueException();
            }

            _queue.Add(item);
        }

        /// <summary>
        /// One-shot Finished handler that AddToQueue attaches to a replaced running task. It
        /// unsubscribes itself and removes the old entry from the queue. Task_Finished is also
        /// subscribed to the same task and runs its own handling.
        /// </summary>
        private void Task_Finished_SelfRemove(FileActivityTask task)
        {
            task.Finished -= Task_Finished_SelfRemove;
            _queue.Remove(task.Item);
        }

        public void AddToQueue(IEnumerable<FAITM> items)
        {
            // This batch overload skips null items, items without StorageItem, and items that
            // duplicate an active queue entry. The duplicate check matches by Action rather than
            // ActionName, and OpenWithDelta also counts as Waiting-active. Items within the same
            // batch are not checked against each other.
            items.Where(_item => _item?.StorageItem != null && !QueueItems.Any(qi =>
                    (((_item.StorageItem.FileUrl == null && qi.StorageItem?.FileUrl == _item.StorageItem.FileUrl) || (_item.StorageItem.FileUrl != null && _item.StorageItem.FileUrl.Equals(qi.StorageItem?.FileUrl, StringComparison.InvariantCultureIgnoreCase))) && qi.Action == _item.Action && string.Equals(_item.LocalPath, qi.LocalPath, StringComparison.InvariantCultureIgnoreCase)
                        && (qi.Status is (FileActivityStatus.InQueue or FileActivityStatus.Processing) || (qi.Action is (FileActivityAction.Download or FileActivityAction.Open or FileActivityAction.OpenWithDelta) && qi.Status == FileActivityStatus.Waiting) || (qi.Action == FileActivityAction.Upload && qi.Status == FileActivityStatus.Paused))
                    )))
                .ToList()
                .ForEach(f =>
                {
                    // Each surviving item is added separately, so each raises its own TaskAdded.
                    // The 10 ms blocking wait between additions holds the calling thread about 10
                    // ms per item, for example about one second for 100 items.
                    _queue.Add(f);
                    Task.Delay(CHECK_START_ERROR_DELAY_MIN).Wait();
                });
        }

        /// <summary>
        /// Requests cancellation of a cancellable item and waits up to 10 polls of 500 ms, about 5
        /// seconds, for it to report cancelled. With cancelTask true (the default), the entry stays
        /// queued and the result tells whether it was cancelled; an item already cancelled or not
        /// cancellable gives false. With cancelTask false, the item is removed and the result is
        /// that of _queue.Remove.
        /// </summary>
        public bool RemoveFromQueue(FAITM item, bool cancelTask = true)
        {
            var result = false;

            if (!item.IsCancelled && item.IsCancellable)
            {
                item.RequestCancel();

                // delay takes the value of CHECK_START_ERROR_DELAY_MIN and acts as the iteration
                // limit. The loop runs 10 iterations, each a blocking 500 ms wait, and ends early
                // once IsCancelled is true.
                for (int delay = CHECK_START_ERROR_DELAY_MIN, i = 0; !item.IsCancelled && i < delay; i++)
                {
                    Task.Delay(CHECK_START_ERROR_DELAY_STEP).Wait();
                }

                if (item.IsCancelled)
                {
                    result = true;
                }
                else
                {
                    Logger.Warn("Item {0} not cancelled, but will remove", item);
                    result = false;
                }
            }
            if (!cancelTask)
            {
                result = _queue.Remove(item);
            }
            return result;
        }

        /// <summary>
        /// Maps collection notifications to the item handlers. Replace is treated as a removal
        /// followed by an addition. Move and Reset raise nothing.
        /// </summary>
        private void Queue_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IList items = e.NewItems;
            // A notification whose only element is itself a list is unwrapped. A batch change
            // delivered as one nested list is then handled item by item.
            if (e.NewItems != null && e.NewItems.Count == 1 && e.NewItems[0] is IList)
            {
                items = e.NewItems[0] as IList;
            }

            IList items2 = e.OldItems;
            if (e.OldItems != null && e.OldItems.Count == 1 && e.OldItems[0] is IList)
            {
                items2 = e.OldItems[0] as IList;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Queue_ItemsAdded(items);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Queue_ItemsRemoved(items2);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    Queue_ItemsRemoved(items2);
                    Queue_ItemsAdded(items);
                    break;
            }
        }

        /// <summary>
        /// Logging runs on a separate task so it does not delay the subscription below.
        /// </summary>
        private void Queue_ItemsAdded(IList items)
        {
            Task.Run(() =>
            {
                foreach (var item in items)
                {
                    Logger.Info("item: {0}", item);
                }
            });

            // Every added item gets a status subscriber. An item that arrives already InQueue
            // has its status change raised immediately, because no PropertyChanged would fire for
            // it otherwise.
            foreach (FAITM item in items)
            {
                item.PropertyChanged += FileActivityItem_PropertyChanged;
                if (item.Status == FileActivityStatus.InQueue)
                {
                    FileActivityItem_PropertyChanged(item, new PropertyChangedEventArgs(nameof(FAITM.Status)));
                }
            }

            RaiseTaskAdded(items.Cast<FAITM>());
        }

        /// <summary>
        /// Each removed item has its child items cleared and loses its status subscription, so a
        /// removed entry no longer raises TaskStatusChanged. A retry item that is removed and
        /// re-added passes through both handlers and comes back subscribed.
        /// </summary>
        private void Queue_ItemsRemoved(IList items)
        {
            Task.Run(() =>
            {
                foreach (var item in items)
                {
                    Logger.Info("item: {0}", item);
                }
            });

            foreach (FAITM item in items)
            {
                item.ClearChildItems();
                item.PropertyChanged -= FileActivityItem_PropertyChanged;
            }

            RaiseTaskRemoved(items.Cast<FAITM>());
        }

        /// <summary>
        /// Only Status changes are forwarded; other property changes on items are ignored.
        /// </summary>
        private void FileActivityItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is FAITM && nameof(FAITM.Status).Equals(e.PropertyName))
            {
                var item = sender as FAITM;
                Logger.Info("Item: {0}", item);

                RaiseTaskStatusChanged(item);
            }
        }

        /// <summary>
        /// The three Raise methods log and rethrow a subscriber's exception. It therefore
        /// propagates back to whatever changed the queue or the status.
        /// </summary>
        private void RaiseTaskAdded(IEnumerable<FAITM> items)
        {
            try
            {

                TaskAdded?.Invoke(items);
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }
        private void RaiseTaskRemoved(IEnumerable<FAITM> items)
        {
            try
            {

                TaskRemoved?.Invoke(items);
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }
        private void RaiseTaskStatusChanged(FAITM item)
        {
            try
            {

                TaskStatusChanged?.Invoke(item);
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }

        /// <summary>
        /// isClearFail takes precedence. Over clearable items: isClearFail true removes only broken
        /// ones; both flags false removes only non-broken ones; isClearAll true with isClearFail
        /// false removes all of them. Items not marked IsClearable are never removed here.
        /// </summary>
        public void ClearQueue(bool isClearAll, bool isClearFail)
        {
            if (isClearFail)
            {
                // Iterates over a copy so removals do not change the sequence being walked.
                _queue.ToList().ForEach(f =>
                {
                    if (f.IsClearable && f.IsBroken)
                    {
                        _queue.Remove(f);
                    }
                });
            }
            else
            {
                _queue.ToList().ForEach(f =>
                {
                    if (f.IsClearable)
                    {
                        if (isClearAll || !f.IsBroken)
                        {
                            _queue.Remove(f);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// True when the item carries any of the listed actions, or is a sync item flagged
        /// IsHighPriority. Such items are chosen before others in the queue scan. When passed
        /// explicitly, they may start even with MaxTasks reached.
        /// </summary>
        private bool IsHighPriorityItem(FAITM faItem) => faItem.IsContainsAction(FileActivityAction.Open) ||
            faItem.IsContainsAction(FileActivityAction.OpenWithDelta) ||
            faItem.IsContainsAction(FileActivityAction.Save) ||
            faItem.IsContainsAction(FileActivityAction.SaveWithDelta) ||
            faItem.IsContainsAction(FileActivityAction.Open) ||
            faItem.IsContainsAction(FileActivityAction.CheckIn) ||
            faItem.IsContainsAction(FileActivityAction.CheckOut) ||
            faItem.IsContainsAction(FileActivityAction.UndoCheckOut) ||
            faItem.IsContainsAction(FileActivityAction.AddToSync) ||
            faItem.IsContainsAction(FileActivityAction.RemoveFromSync) ||
            faItem.IsContainsAction(FileActivityAction.Preview) ||
            faItem.IsContainsAction(FileActivityAction.WebEdit) ||
            faItem.IsContainsAction(FileActivityAction.AddFavouriteItems) ||
            faItem.IsContainsAction(FileActivityAction.DeleteFavouriteItems) ||
            faItem.IsContainsAction(FileActivityAction.CreateDocument) ||
            faItem is FileActivitySyncItem item && item.IsHighPriority;

        private FAITM GetNextQueueItem(bool isHighPriority = false)
        {
            // Offline, only items marked IsCanStartOffline are eligible. While sync starts are
            // disabled, sync items are filtered out but other queue items remain eligible; while
            // sync is paused (PauseSync), every sync action waits in the queue until ResumeSync.
            var query = IsOnline ? QueueItems : QueueItems.Where(i => i.IsCanStartOffline);

            query = IsCanStartSyncTask ? query.Where(i => i.IsQueue) : query.Where(i => i.IsQueue && i is not FileActivitySyncItem);
            query = IsSyncPaused ? query.Where(i => !i.IsSyncAction) : query;
            // With isHighPriority, returns the first eligible high-priority item in queue order,
            // even if ordinary items come before it. Otherwise returns the first eligible item.
            if (isHighPriority)
            {
                return query
                    .Where(queueItem => IsHighPriorityItem(queueItem))
                    .FirstOrDefault();
            }

            return query.FirstOrDefault();
        }

        /// <summary>
        /// Returns the first retrying item whose next attempt time has passed. It does not apply
        /// the IsCanStartSyncTask gate, although StartTask still refuses sync items while that gate
        /// is closed.
        /// </summary>
        private FAITM GetNextRetryItem()
        {
            var query = IsOnline ? QueueItems : QueueItems.Where(i => i.IsCanStartOffline);
            query = IsSyncPaused ? query.Where(i => !i.IsSyncAction) : query;
            var item = query.Where(i => i.IsRetrying && i.NextAttempTime < DateTime.Now).FirstOrDefault();
            return item;
        }

        /// <summary>
        /// Loop body of _queueThread. Each pass tries one start while initialized and not paused.
        /// It then sleeps 500 ms after a start or 1000 ms otherwise, so a backlog drains at up to
        /// two starts a second. A ThreadAbortException ends the loop; any other exception is logged
        /// and followed by an extra one-second sleep.
        /// </summary>
        private void FAQueueThread()
        {
            Logger.SetCurrentThreadName("FAThread");

            Logger.Debug("Started");
            while (true)
            {
                try
                {
                    var handled = false;
                    if (IsInitialized && !IsPaused)
                    {
                        handled = CheckStartTaskForNextItem();
                    }

                    Thread.Sleep(handled ? CHECK_START_ERROR_DELAY_STEP : 1000);
                }
                catch (ThreadAbortException x)
                {
                    Logger.Warn(x);
                    break;
                }
                catch (Exception x)
                {
                    Logger.Error(x);
                    Thread.Sleep(1000);
                }
            }
            Logger.Debug("Finished");
        }

        /// <summary>
        /// Starts at most one task per call and returns whether it did. Given an item, it checks
        /// that item against pause and network state and starts it directly; without one, it scans
        /// the queue. A non-blocking lock makes overlapping calls return false instead of waiting.
        /// </summary>
        private bool CheckStartTaskForNextItem(FAITM item = null)
        {
            FAITM faItem = item;
            bool handled;

            if (!IsInitialized)
            {
                return false;
            }

            if (item != null)
            {
                var canStartOffline = true;

                // While the whole queue is paused, an explicit item may still start unless it is a
                // sync item without IsHighPriority. The offline check is skipped on this branch
                // and left to StartNewTaskForItem.
                if (IsPaused)
                {
                    if (item is FileActivitySyncItem syncItem && !syncItem.IsHighPriority)
                    {
                        canStartOffline = false;
                    }
                }
                else if (!IsOnline && !item.IsCanStartOffline)
                {
                    canStartOffline = false;
                }

                if (!canStartOffline)
                {
                    // An item that cannot start now is put back to InQueue so a later scan of
                    // IsQueue items can pick it up again. The status is assigned only when it
                    // differs, which avoids raising a redundant Status change.
                    if (item.Status != FileActivityStatus.InQueue)
                    {
                        item.Status = FileActivityStatus.InQueue;
                    }
                    return false;
                }
            }

            handled = false;
            bool lockTaken = false;
            // TryEnter with no timeout: if another thread holds the lock, this call gives up at
            // once and reports not handled.
            Monitor.TryEnter(oStartNewTask, ref lockTaken);
            if (!lockTaken)
            {
                return false;
            }

            try
            {
                var started = false;
                if (faItem != null)
                {
                    // An explicit high-priority item starts even when MaxTasks tasks with UseQueue
                    // are already running. Example with MaxTasks 3 and three UseQueue tasks
                    // running: a normal item waits, while a high-priority one starts.
                    if (IsHighPriorityItem(faItem) || TaskItems.Where(t => t.UseQueue).Count() < MaxTasks)
                    {
                        StartNewTaskForItem(faItem);
                        started = true;
                    }
                }
                else
                {
                    // The high-priority lookup runs regardless of IsPaused. Retry and ordinary
                    // items are looked up only when not paused.
                    faItem = GetNextQueueItem(true);

                    if (!IsPaused)
                    {
                        if (faItem == null)
                        {
                            faItem = GetNextRetryItem();
                            // A due retry item is moved to the end of the queue by removing and
                            // re-adding it. That raises TaskRemoved and TaskAdded, clears its
                            // child items and re-subscribes its status. It also keeps the item
                            // behind other entries if it has to be retried again.
                            if (faItem != null)
                            {
                                _queue.Remove(faItem);
                                _queue.Add(faItem);
                            }
                        }
                        if (faItem == null)
                        {
                            faItem = GetNextQueueItem();
                        }
                    }

                    if (faItem != null)
                    {
                        // On the scan path the MaxTasks limit applies to every item, high-priority
                        // ones included. When the limit is reached, the item stays queued for a
                        // later pass.
                        if (TaskItems.Where(t => t.UseQueue).Count() < MaxTasks)
                        {
                            StartNewTaskForItem(faItem);
                            started = true;
                        }
                    }
                }

                handled = started;
            }
            catch (Exception x)
            {
                Logger.Error(x, "Item: {0}", faItem);
                handled = false;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(oStartNewTask);
                }
            }
            return handled;
        }

        private object oStartNewTask = new object();
        private object oLockHookHandler = new object();
        private int _checkStartErrorDelay = 10;

        private TaskFactory taskFactory;

        /// <summary>
        /// Does nothing when a task is already tracked for this item. Offline, an item that cannot
        /// start offline is put back to InQueue instead. Otherwise a task is resolved and started;
        /// resolution failures are logged and rethrown to the caller.
        /// </summary>
        private void StartNewTaskForItem(FAITM item)
        {
            try
            {

                var fItem = item;
                if (TaskItems.Any(t => t.Item == fItem))
                {
                    return;
                }
                if (!IsOnline && !fItem.IsCanStartOffline)
                {
                    if (fItem.Status != FileActivityStatus.InQueue)
                    {
                        fItem.Status = FileActivityStatus.InQueue;
                    }
                    return;
                }

                Logger.Info("item: {0}", fItem);
                var task = GetTaskForItem(fItem);

                StartTask(task);
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }

        private long pausedCounter = 0;
        private long syncPausedCounter = 0;

        /// <summary>
        /// Registers and launches a resolved task. Sync items are refused while the sync gate is
        /// closed, which leaves the item in the queue untouched.
        /// </summary>
        private void StartTask(FileActivityTask task)
        {
            try
            {

                var item = task.Item;
                Logger.Info("task: {0}", task);
                Logger.Info("item: {0}", item);

                if (item is FileActivitySyncItem && !IsCanStartSyncTask)
                {
                    return;
                }

                if (task != null)
                {
                    // StartTime is set only before the first action. An item chained to its next
                    // action by Task_Finished therefore keeps its original start time.
                    if (!item.HasProcessedActions)
                    {
                        item.StartTime = DateTime.Now;
                    }
                    if (item.IsOnlineProvider == null)
                    {
                        item.IsOnlineProvider = this;
                    }

                    // The task enters _tasks and gets its handlers before it is scheduled. The
                    // MaxTasks count and the duplicate check in StartNewTaskForItem see it at
                    // once, and a quick finish still reaches Task_Finished.
                    _tasks.Add(task);
                    task.Finished += Task_Finished;
                    task.Started += Task_Started;
                    // The token passed to StartNew only prevents scheduling if it is already
                    // cancelled. Stopping a run already in progress is left to ProcessMain.
                    taskFactory.StartNew(task.ProcessMain, task.CancellationToken);
                }
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }

        /// <summary>
        /// Maps an item to a task instance. Sync items name their own task type; other items are
        /// matched on Action and on the item's runtime type. Any exception while resolving resets
        /// FailedAttempts, marks the item failed through SetFailureStatus and is rethrown. When no
        /// type matches, NotSupportedException is thrown outside that handler, so the item's status
        /// is left unchanged.
        /// </summary>
        private FileActivityTask GetTaskForItem(FAITM item)
        {
            FileActivityTask task = null;

            try
            {
                if (item is FileActivitySyncItem)
                {
                    var tType = (item as FileActivitySyncItem).TaskType;
                    try
                    {
                        // The sync item is first passed as a FileActivitySyncItem constructor
                        // parameter. If that resolve fails for any reason, it is retried with the
                        // item typed as FileActivityItem, and only the second failure is logged.
                        task = Container.Resolve(tType, new TypedParameter(typeof(FileActivitySyncItem), item)) as FileActivityTask;
                    }
                    catch
                    {
                        try
                        {
                            task = Container.Resolve(tType, new TypedParameter(typeof(FAITM), item)) as FileActivityTask;
                        }
                        catch (Exception x)
                        {
                            Logger.Error(x);
                            throw;
                        }
                    }
                }
                else
                {
                    Type type = null;
                    // Most tasks receive the item as a FileActivityItem parameter; Rename switches
                    // this to RenameFileActivityItem below.
                    var ptype = typeof(FAITM);

                    if (item.Action == FileActivityAction.WebEdit)
                    {
                        type = typeof(Tasks.WebEditStorageFileTask);
                    }
                    else if (item.Action == FileActivityAction.Preview)
                    {
                        if (item is SharedFileActivityItem)
                        {
                            type = typeof(PreviewSharedFileTask);
                        }
                        else
                        {
                            type = typeof(PreviewStorageFileTask);
                        }
                    }
                    else if (item.Action == FileActivityAction.Download || item.Action == FileActivityAction.Open || item.Action == FileActivityAction.OpenWithDelta)
                    {
                        if (item is RequestedFileActivityItem)
                        {
                            type = typeof(DownloadRequestedFileTask);
                        }
                        else if (item is SharedFileActivityItem)
                        {
                            type = typeof(DownloadSharedFileTask);
                        }
                        else if (item.Action == FileActivityAction.Open || item.Action == FileActivityAction.OpenWithDelta)
                        {
                            // Opening a file for edit cancels any running Save for the
                            // same file URL.
                            var editTask = TaskItems.FirstOrDefault(t => t.Item.Action == FileActivityAction.Save && t.Item.StorageItem?.FileUrl != null && t.Item.StorageItem?.FileUrl == item.StorageItem.FileUrl);
                            editTask?.Cancel();
                            if (item.Action == FileActivityAction.OpenWithDelta)
                            {
                                type = typeof(Tasks.OpenStorageFileDeltaTask);
                            }
                            else
                            {
                                type = typeof(Tasks.OpenStorageFileTask);
                            }
                        }
                        else
                        {
                            type = typeof(FileActivity.Tasks.DownloadStorageFileTask);
                        }
                    }
                    else if (item.Action == FileActivityAction.Save)
                    {
                        type = typeof(Tasks.SaveStorageFileTask);
                    }
                    else if (item.Action == FileActivityAction.Upload)
                    {
                        type = typeof(FileActivity.Tasks.UploadStorageFileTask);
                    }
                    else if (item.Action == FileActivityAction.SaveWithDelta)
                    {
                        type = typeof(Tasks.SaveStorageFileDeltaTask);
                    }
                    else if (item.Action == FileActivityAction.Close)
                    {
                        type = typeof(CloseStorageFileTask);
                    }
                    else if (item.Action == FileActivityAction.CopyMove)
                    {
                        // Only CopyMoveFileActivityItem instances get a task type; any other item
                        // with CopyMove leaves type null, which ends in NotSupportedException. An
                        // item without an IsOnlineProvider counts as online.
                        var copyMoveItem = (item as CopyMoveFileActivityItem);
                        if (copyMoveItem != null)
                        {
                            if (copyMoveItem.IsOnlineProvider?.IsOnline ?? true)
                            {
                                if (copyMoveItem.IsSameStorage)
                                {
                                    type = typeof(CopyMoveFilesSameStorageTask);
                                }
                                else
                                {
                                    type = typeof(CopyMoveFilesAnotherStorageTask);
                                }
                            }
                            else
                            {
                                type = typeof(CopyMoveFilesOfflineTask);
                            }
                        }
                    }
                    else if (item.Action == FileActivityAction.Rename)
                    {
                        if (item.StorageItem.IsFolder)
                        {
                            type = typeof(RenameFolderTask);
                        }
                        else
                        {
                            type = typeof(RenameFileTask);
                        }
                        ptype = typeof(RenameFileActivityItem);
                    }
                    else if (item.Action == FileActivityAction.Zip)
                    {
                        if (item is SharedFileActivityItem)
                        {
                            type = typeof(Tasks.ZipSharedFilesTask);
                        }
                        else
                        {
                            type = typeof(Tasks.ZipStorageFilesTask);
                        }
                    }
                    else if (item.Action == FileActivityAction.RemoveFromRecycleBin)
                    {
                        type = typeof(Tasks.RemoveRecycleBinItemsTask);
                    }
                    else if (item.Action == FileActivityAction.AddToSync)
                    {
                        type = typeof(Tasks.AddToSyncTask);
                    }
                    else if (item.Action == FileActivityAction.RemoveFromSync)
                    {
                        type = typeof(Tasks.RemoveFromSyncTask);
                    }
                    else if (item.Action == FileActivityAction.CheckOut)
                    {
                        type = typeof(Tasks.CheckOutTask);
                    }
                    else if (item.Action == FileActivityAction.CheckIn)
                    {
                        type = typeof(Tasks.CheckInTask);
                    }
                    else if (item.Action == FileActivityAction.UndoCheckOut)
                    {
                        type = typeof(Tasks.UndoCheckOutTask);
                    }
                    else if (item.Action == FileActivityAction.CreateFolder)
                    {
                        type = typeof(Tasks.CreateFolderTask);
                    }
                    else if (item.Action == FileActivityAction.CreateDocument)
                    {
                        type = typeof(Tasks.CreateDocumentTask);
                    }
                    else if (item.Action == FileActivityAction.Delete)
                    {
                        type = typeof(Tasks.DeleteFilesTask);
                    }
                    else if (item.Action == FileActivityAction.AddFavouriteItems)
                    {
                        type = typeof(Tasks.AddFavouriteItemsTask);
                    }
                    else if (item.Action == FileActivityAction.DeleteFavouriteItems)
                    {
                        type = typeof(Tasks.DeleteFavouriteItemsTask);
                    }
                    else if (item.Action == FileActivityAction.ClearHistoryItems)
                    {
                        type = typeof(ClearHistoryItemsTask);
                    }
                    else if (item.Action == FileActivityAction.Custom)
                    {
                        // The attribute is read from the item's own runtime type without
                        // inheritance. It is used only when its TaskType derives from
                        // FileActivityTask; otherwise CustomActionTask handles the item.
                        var taskTypeAttribute = item.GetType().GetCustomAttribute<FileActivityTaskTypeAttribute>(false);
                        if (taskTypeAttribute != null && taskTypeAttribute.TaskType?.IsAssignableTo<FileActivityTask>() == true)
                        {
                            type = taskTypeAttribute.TaskType;
                        }
                        else
                        {
                            type = typeof(CustomActionTask);
                        }
                    }

                    if (type != null)
                    {
                        task = (FileActivityTask)Container.Resolve(type, new TypedParameter(ptype, item));
                    }
                }
            }
            catch (Exception x)
            {
                item.FailedAttempts = 0;
                FileActivityTask.SetFailureStatus(item, x);
                throw;
            }

            if (task == null)
            {
                throw new NotSupportedException();
            }
            return task;
        }

        /// <summary>
        /// Forwards a task's Started once and then unsubscribes, so a second Started from the same
        /// task is not relayed.
        /// </summary>
        private void Task_Started(FileActivityTask task)
        {
            try
            {

                task.Started -= Task_Started;
                TaskStarted?.Invoke(task);
            }
            catch (Exception x)
            {
                Logger.Error(x);
                throw;
            }
        }

        /// <summary>
        /// Handles the end of a task: it either chains to the item's next action, or records
        /// EndTime, raises TaskFinished and drops the task from _tasks. Exceptions here are logged
        /// and swallowed, unlike in the other handlers, so a failure does not reach the code that
        /// raised Finished.
        /// </summary>
        private void Task_Finished(FileActivityTask task)
        {
            try
            {
                task.Finished -= Task_Finished;
                var item = task.Item;

                Logger.Info("task: {0}", task);
                Logger.Info("item: {0}", item);
                // A Completed item that still has another action (a save's check-in, a close's
                // save) continues in place. Its task is dropped, and a new task is started for the
                // next action without going through the queue or the MaxTasks check. EndTime and
                // TaskFinished are skipped in that case.
                if (item.Status == FileActivityStatus.Completed)
                {
                    if (item.MoveToNextAction())
                    {
                        _tasks.Remove(task);
                        StartNewTaskForItem(item);
                        return;
                    }
                }

                item.EndTime = DateTime.Now;
                TaskFinished?.Invoke(task);

                _tasks.Remove(task);

                // A completed sync action retires earlier completed entries of the same kind. They
                // must share the runtime item type and TaskType, have an EndTime before this one,
                // and have the same URL, unless this item's URL is null, when any URL matches.
                // Each becomes CompletedAndRemoved and gets an overlay refresh. An entry without
                // EndTime never matches, since the lifted comparison with null is false.
                if (item.IsSyncAction && item.IsCompleted)
                {
                    var syncItem = item as FileActivitySyncItem;
                    QueueItems.Where(t => t.IsSyncAction && t.Status == FileActivityStatus.Completed
                            && t.GetType().Equals(item.GetType())
                            && t.EndTime < item.EndTime
                            && syncItem.TaskType.Equals((t as FileActivitySyncItem)?.TaskType)
                            && (item.StorageItem.FileUrl == null || item.StorageItem.FileUrl.Equals(t.StorageItem.FileUrl)))
                        .ToList()
                        .ForEach(t =>
                        {
                            t.Status = FileActivityStatus.CompletedAndRemoved;
                            Messenger.Default.Send(new UpdateOverlayMessage(t.StorageItem));
                        });
                }
            }
            catch (Exception x)
            {
                Logger.Error(x, nameof(Task_Finished));
            }
        }

        /// <summary>
        /// Raises the sync pause count by one, and sync items stay queued until a matching
        /// ResumeSync. With isCancelRunningTasks, every sync item in the queue gets a cancel
        /// request, running or not. The status message reports syncing only when nothing was
        /// cancelled and sync items exist.
        /// </summary>
        public void PauseSync(bool isCancelRunningTasks = false)
        {
            IsSyncPaused = true;

            var list = QueueItems.Where(item => item.IsSyncAction).ToList();
            if (isCancelRunningTasks)
            {
                list.ForEach(item =>
                {
                    item.RequestCancel();
                });
            }
            Messenger.Default.Send(new SyncStatusMessage { IsSyncing = !isCancelRunningTasks && list.Count > 0, IsPaused = true });
        }

        /// <summary>
        /// Lowers the sync pause count by one when it is above zero, then reports the resulting
        /// state. After two PauseSync calls, one ResumeSync still reports paused.
        /// </summary>
        public void ResumeSync()
        {
            if (IsSyncPaused)
            {
                IsSyncPaused = false;
            }
            Messenger.Default.Send(new SyncStatusMessage { IsSyncing = QueueItems.Any(item => item.IsSyncAction), IsPaused = IsSyncPaused });
        }

        /// <summary>
        /// Pause and Resume adjust the whole-queue count; FAQueueThread starts nothing while it is
        /// above zero.
        /// </summary>
        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            if (IsPaused)
            {
                IsPaused = false;
            }
        }

        /// <summary>
        /// Pauses the queue, requests cancellation of unfinished items, waits until none is in
        /// progress, then requests cancellation again. The second pass covers items still
        /// unfinished after the wait, including any added meanwhile. Resume in finally undoes only
        /// this call's pause, so an outer Pause still holds.
        /// </summary>
        public async Task<bool> CancelAllTaskAndWait(bool isShowProgress, string path = null)
        {
            Pause();

            try
            {
                // With a path, only items whose FullPathWithTitle equals it or lies below it are
                // cancelled. For /Docs, both /Docs and /Docs/a.txt match, but /Docs2 does not.
                // Without a path, every unfinished item is cancelled.
                if (path != null)
                {
                    QueueItems.ToList().ForEach(item =>
                    {
                        if (!item.IsFinished)
                        {
                            if (item.StorageItem.FullPathWithTitle.Equals(path) || item.StorageItem.FullPathWithTitle.StartsWith(path + "/"))
                                item.RequestCancel();
                        }
                    });
                }
                else
                {
                    QueueItems.ToList().ForEach(item =>
                    {
                        if (!item.IsFinished)
                        {
                            item.RequestCancel();
                        }
                    });
                }

                bool result;
                // With isShowProgress, the wait runs under a progress window that cannot be
                // cancelled, which is given the application dispatcher. Otherwise the wait runs in
                // a Task.Run task that the caller awaits.
                if (isShowProgress)
                {
                    var progressWindow = new GalsaRio.Common.Wpf.Utils.ProgressWindow();
                    progressWindow.SetCancellable(false);
                    progressWindow.SetProgressMode(true);
                    progressWindow.SetMessage(LocaleStrings.Instance.StringRefreshSettingsProgress);
                    result = await progressWindow.StartProgressTask(MessageBoxEs.Title, Application.Current.Dispatcher, null,
                            null, (window, token, p) => WaitForAllTasksStop(window, token, p), null
                        );
                }
                else
                {
                    result = await Task.Run(() =>
                    {
                        return WaitForAllTasksStop(null, CancellationToken.None, null);
                    });
                }

                if (path != null)
                {
                    QueueItems.ToList().ForEach(item =>
                    {
                        if (!item.IsFinished)
                        {
                            if (item.StorageItem.FullPathWithTitle.Equals(path) || item.StorageItem.FullPathWithTitle.StartsWith(path + "/"))
                                item.RequestCancel();
                        }
                    });
                }
                else
                {
                    QueueItems.ToList().ForEach(item =>
                    {
                        if (!item.IsFinished)
                        {
                            item.RequestCancel();
                        }
                    });
                }

                return result;
            }
            finally
            {
                Resume();
            }
        }

        /// <summary>
        /// Polls once a second, with no time limit, until no queue item reports IsProgress. It logs
        /// on every tenth poll (i = 0, 10, 20), about every ten seconds. window and parameter are
        /// not used. The result is the token's cancellation state, which is always false for
        /// CancellationToken.None.
        /// </summary>
        private bool WaitForAllTasksStop(ProgressWindow window, CancellationToken cancellationToken, object parameter)
        {
            var i = 0;
            while (QueueItems.Any(item => item.IsProgress))
            {
                if (i % 10 == 0)
                {
                    Logger.Debug("***** Waiting for FileActivity tasks finish (running now)... *****");
                }
                Task.Delay(1000).Wait();
                i++;
            }

            return cancellationToken.IsCancellationRequested;
        }
    }
}
