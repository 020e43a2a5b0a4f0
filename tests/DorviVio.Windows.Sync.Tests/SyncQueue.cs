using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;

namespace DorviVio.Windows.Sync.Tests
{
    /// <summary>
    /// Stands in for 001's activity queue: AddToQueue records the items (nothing runs them), and
    /// the watcher's items are those of FileActivityFSWSyncItem still queued.
    /// </summary>
    public class SyncQueue : IFileActivityHandler
    {
        private readonly List<FileActivityItem> _items = new List<FileActivityItem>();

        public IReadOnlyCollection<FileActivityItem> QueueItems => _items.ToList();
        public IReadOnlyCollection<FileActivitySyncItem> FSWQueueItems => _items.OfType<FileActivityFSWSyncItem>().ToList();

        /// <summary>
        /// The sync items queued and not cancelled.
        /// </summary>
        public List<FileActivitySyncItem> Queued => _items.OfType<FileActivitySyncItem>().Where(i => !i.IsCancelled).ToList();

        public void Clear() => _items.Clear();

        public event Action<IEnumerable<FileActivityItem>> TaskAdded;
        public event Action<IEnumerable<FileActivityItem>> TaskRemoved;
        public event Action<FileActivityItem> TaskStatusChanged;
        public event Action<FileActivityTask> TaskStarted;
        public event Action<FileActivityTask> TaskFinished;

        public bool IsAnyTaskRunning => false;
        public bool IsAnySyncTaskRunning => false;
        public bool IsFolderSyncTaskRunning(string path) => false;
        public void Pause() { }
        public void Resume() { }
        public void PauseSync(bool isCancelRunningTasks = false) { }
        public void ResumeSync() { }
        public void AddToQueue(FileActivityItem item) => _items.Add(item);
        public void AddToQueue(IEnumerable<FileActivityItem> items) => _items.AddRange(items);
        public bool RemoveFromQueue(FileActivityItem item, bool cancelTask = true) => _items.Remove(item);
        public Task<bool> CancelAllTaskAndWait(bool isShowProgress, string path = null) => Task.FromResult(true);
    }
}
