/*
 * Keeps the file-activity queue persistent: queue changes are written to a settings file and each
 * item is mirrored as a record in the downloads database. Process attaches handlers to the
 * activity handler's events and then reloads the saved queue. TaskAdded, TaskRemoved and
 * TaskFinished trigger a full Save, while TaskAdded, TaskStatusChanged and TaskFinished trigger
 * Archive for the affected items. Archive work goes through a dedicated task factory instead of
 * running on the calling thread.
 */
using System;
using System.Linq;
using DorviVio.Windows.Common.Interfaces;
using GalsaRio.Log;
using DorviVio.Windows.Sync.Interfaces;
using System.Threading.Tasks;
using DorviVio.Windows.Common;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Config;
using GalsaRio.Common.Tasks.Schedulers;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class FileActivityStoreService : ITimerTask
    {
        private IFileActivityHandler _fileActivityHandler;
        private IDbContextHelper _dbContextHelper;
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();
        /// <summary>
        /// Set only for the duration of Save and cleared in its finally block, so an exception
        /// during serialization does not block later saves.
        /// </summary>
        private bool IsSaving { get; set; }
        private SettingsSerializer<FileActivityRootEntity> _serializer = new SettingsSerializer<FileActivityRootEntity>();
        private TaskFactory _taskFactory;
        public FileActivityStoreService(IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper)
        {
            _fileActivityHandler = fileActivityHandler;
            _dbContextHelper = dbContextHelper;
            // The scheduler is built with a concurrency level of 1 and used only by Archive, so
            // database writes are queued through it instead of the default pool.
            var concurrencySchedule = new LimitedConcurrencyLevelTaskScheduler(1);
            _taskFactory = new TaskFactory(concurrencySchedule);
        }
        public void Process(object parameter)
        {
            // Handlers are attached before Load runs, so any TaskAdded raised while restored items
            // are queued also reaches Save and Archive.
            _fileActivityHandler.TaskAdded += (items) => { Save(); };
            _fileActivityHandler.TaskRemoved += (items) => { Save(); };
            _fileActivityHandler.TaskFinished += (task) => { Save(); };
            _fileActivityHandler.TaskAdded += (items) => { items.ToList().ForEach(item => Archive(item)); };
            _fileActivityHandler.TaskStatusChanged += (item) => { Archive(item); };
            _fileActivityHandler.TaskFinished += (task) => { Archive(task.Item); };
            Load();
        }
        private void Load()
        {
            try
            {
                // A missing root or item list is treated as nothing to restore, and an empty list
                // is never queued; any exception is logged and swallowed so a bad file does not
                // stop Process.
                var items = _serializer.Load()?.Items;
                if (items?.Count > 0)
                {
                    _fileActivityHandler.AddToQueue(items);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        private void Save()
        {
            // A call made while a save is still running returns at once and writes nothing.
            if (IsSaving) return;
            try
            {
                IsSaving = true;
                // Only cancellable items are persisted, and among sync actions only
                // FileActivityFSWSyncItem instances are kept.
                var items = _fileActivityHandler.QueueItems.Where(i => i.IsCancellable && (!i.IsSyncAction || i is FileActivityFSWSyncItem)).ToList();
                var root = new FileActivityRootEntity() { Items = items };
                _serializer.Save(root);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                IsSaving = false;
            }
        }
        private void Archive(FileActivityItem item)
        {
            // Looks up the record by the item's Id when it has one, builds a new record if none is
            // found (keeping that Id), or updates the existing one, then stores it.
            _taskFactory.StartNew(() =>
            {
                var downloadsDb = DownloadsDb;
                FileSyncRecord rec = null;
                if (item.Id.HasValue)
                {
                    rec = downloadsDb.FindOneFileSyncRecordById(item.Id.Value);
                }
                if (rec == null)
                {
                    rec = item.ToFileSyncRecord();
                    if (item.Id.HasValue)
                    {
                        rec.Id = item.Id.Value;
                    }
                }
                else
                {
                    rec.UpdateFileSyncRecord(item);
                }
                downloadsDb.AddFileSyncRecord(rec);
                // Copying the record's Id back means the next Archive call for this item finds and
                // updates the same record instead of creating another.
                if (item.Id == null)
                {
                    item.Id = rec.Id;
                }
            });
        }
    }
}
