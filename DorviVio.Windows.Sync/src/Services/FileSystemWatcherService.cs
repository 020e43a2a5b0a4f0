/*
 * Watches a root folder and any extra symlink paths, each with a pair of FileSystemWatchers: one
 * for file names, size and writes, and one for folder names. Every raised event goes through a
 * task factory limited to one concurrent task into CommonHandler, which drops hidden and
 * in-progress items and appends the rest to NotFilteredQueue. A background thread started by
 * ReInit polls once a second. Once the events go quiet for 5 seconds, or keep arriving for 5
 * minutes, it strips no-op events and runs FilterQueue. FilterQueue takes back the upload queue's
 * pending items, turns each accepted event into a FilesInProgress entry after database,
 * sync-option and site checks, and re-enqueues the merged list. ReInit must run before events
 * arrive, because _rootPath is cut from every path.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Messages.FileSystemWatcher;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common.Tasks.Schedulers;
using GalsaRio.Log;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using Autofac;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DorviVio.Windows.Sync.Services
{
    /// <summary>
    /// Exposes when an event was last queued, whether the filter thread is alive, and a way to stop
    /// that thread.
    /// </summary>
    public class FileSystemWatcherService : IFileSystemWatcherStatusProvider
    {
        private TaskFactory _commonTaskFactory;
        /// <summary>
        /// Holds the watcher most recently created or looked up by path. The full sets live in
        /// file_watcher_list and folder_watcher_list.
        /// </summary>
        private FileSystemWatcher file_watcher;
        private FileSystemWatcher folder_watcher;
        /// <summary>
        /// Set when CommonHandler queues an item. Cleared when FilterQueue drains the queue, or
        /// when the thread finds only dummy events. The thread considers filtering only while this
        /// is true.
        /// </summary>
        private bool fIsNFQEventHappened = false;
        /// <summary>
        /// True while FilterQueue runs, guarded by oLockNFQFiltering. It blocks a second concurrent
        /// run and stops the thread from sending the "can start" message meanwhile.
        /// </summary>
        private bool fIsNFQFiltering = false;
        /// <summary>
        /// Updated from DebugSettingsChangedMessage. When true, the filter thread logs the whole
        /// queue on every tick.
        /// </summary>
        private bool isAllLoggingFSW = false;
        private Thread fFilterThread;
        /// <summary>
        /// Prefix removed by length from every full path to get a relative path. With a root of
        /// C:\Sync\, C:\Sync\Site\a.txt becomes Site\a.txt.
        /// </summary>
        private string _rootPath;
        private readonly IMessenger _messenger;
        private IDbContextHelper _dbContextHelper;
        private ILifetimeScope _resolver;
        /// <summary>
        /// Asked from the helper again on each access, and may be null, which FilterQueue checks.
        /// </summary>
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();
        /// <summary>
        /// Resolved from the lifetime scope on each access rather than held.
        /// </summary>
        private UploadQueueService UploadQueueService => _resolver.Resolve<UploadQueueService>();

        /// <summary>
        /// Written under oLockNFQ whenever an item is queued. The filter thread also backdates it
        /// by one minute when it starts.
        /// </summary>
        public DateTime LastNFQEventTime { get { return fLastNFQEventTime; } }
        public bool IsThreadRunning { get { return (fFilterThread != null && fFilterThread.IsAlive); } }
        /// <summary>
        /// Stops the current filter thread and forgets it. IsThreadRunning is false afterwards,
        /// until ReInit starts a new one.
        /// </summary>
        public void KillFilterThread()
        {
            ThreadUtil.KillThread(fFilterThread);
            fFilterThread = null;
        }

        /// <summary>
        /// ReInit disposes and clears these lists. The Remove methods take out single entries whose
        /// Path equals the given string exactly.
        /// </summary>
        private List<System.IO.FileSystemWatcher> file_watcher_list = new List<System.IO.FileSystemWatcher>();
        private List<System.IO.FileSystemWatcher> folder_watcher_list = new List<System.IO.FileSystemWatcher>();
        /// <summary>
        /// Access to this queue goes through oLockNFQ everywhere except in ReInit and in the Clear
        /// call when no database is found.
        /// </summary>
        public List<SystemWatcherItem> NotFilteredQueue = new List<SystemWatcherItem>();
        /// <summary>
        /// Guards NotFilteredQueue together with fIsNFQEventHappened and fLastNFQEventTime.
        /// </summary>
        private object oLockNFQ = new object();
        /// <summary>
        /// Guards only fIsNFQFiltering, so a check and a set of that flag happen as one step.
        /// </summary>
        private object oLockNFQFiltering = new object();
        private DateTime fLastNFQEventTime = DateTime.MinValue;
        /// <summary>
        /// MinValue means no burst is being timed. The thread stamps it on the first tick that sees
        /// a pending event, and resets it after a real filtering pass.
        /// </summary>
        private DateTime fFirstNFQEventTime = DateTime.MinValue;
        private bool fIsFilteringThreadRun;
        /// <summary>
        /// Serializes the body of CommonHandler, so the hidden check, the in-progress check and the
        /// append happen together for one event at a time.
        /// </summary>
        private object oLockCommonHandler = new object();

        /// <summary>
        /// Задержка между событиями, на обработку которых уходим
        /// </summary>
        private static readonly TimeSpan sFilterTimerDelay = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Если данные непрерывно поступают, то принудительно обрабатываем
        /// </summary>
        private static readonly TimeSpan sFilterHardDelay = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Sets up the debug-settings subscription and a scheduler that runs at most one handler
        /// task at a time. Watchers and the filter thread are created later by ReInit.
        /// </summary>
        public FileSystemWatcherService(IMessenger messenger, IDbContextHelper dbContextHelper, ILifetimeScope resolver)
        {
            _messenger = messenger;
            _dbContextHelper = dbContextHelper;
            _resolver = resolver;
            _messenger.Register<DebugSettingsChangedMessage>(this, DebugSettingsChangedMessageHandler);
            var schedClas = new LimitedConcurrencyLevelTaskScheduler(1);
            _commonTaskFactory = new TaskFactory(schedClas);
        }

        /// <summary>
        /// Removes the debug-settings registration made in the constructor.
        /// </summary>
        ~FileSystemWatcherService()
        {
            _messenger.Unregister<DebugSettingsChangedMessage>(this, DebugSettingsChangedMessageHandler);
        }

        private void DebugSettingsChangedMessageHandler(DebugSettingsChangedMessage message)
        {
            isAllLoggingFSW = message.Debug.IsLoggingAllFSW;
        }

        /// <summary>
        /// Order matters here. The filter thread is stopped first, so it cannot read the queue
        /// while it is cleared. Then the queue and flags are reset, and every old watcher is
        /// disposed. _rootPath is set before new watchers exist, because their events need it. The
        /// watchers are created for the root, then for each symlink path, and a fresh thread is
        /// started. symlinksPath must not be null: ForEach on null throws after the root watchers
        /// exist and before the thread starts.
        /// </summary>
        public void ReInit(string rootPath, List<string> symlinksPath)
        {
            KillFilterThread();

            NotFilteredQueue.Clear();
            fIsNFQEventHappened = false;
            fIsNFQFiltering = false;

            foreach (var f in file_watcher_list)
            {
                f.Dispose();
            }
            foreach (FileSystemWatcher f in folder_watcher_list)
            {
                f.Dispose();
            }
            file_watcher_list.Clear();
            folder_watcher_list.Clear();

            // Events fire on watcher threads as soon as CreateFileWatcher enables them, and
            // CommonHandler reads _rootPath, so it is assigned first.
            _rootPath = rootPath;
            CreateFileWatcher(rootPath);
            CreateFolderWatcher(rootPath);

            symlinksPath.ForEach((f) =>
            {
                CreateWatchersForSymlink(f);
            });

            // Each ReInit creates a new thread object, since KillFilterThread above has already
            // discarded the previous one.
            fFilterThread = new Thread(FSWQueueFilter_Thread);
            fFilterThread.Start();
        }

        /// <summary>
        /// Repoints whichever file and folder watcher currently watches exactly oldPath, leaving
        /// the handlers attached. The shared file_watcher and folder_watcher fields end up pointing
        /// at the found watchers, or null.
        /// </summary>
        private void SetNewPathToWatcher(string oldPath, string newPath)
        {
            file_watcher = file_watcher_list.Find((t) => t.Path == oldPath);
            if (file_watcher != null)
                file_watcher.Path = newPath;
            folder_watcher = folder_watcher_list.Find((t) => t.Path == oldPath);
            if (folder_watcher != null)
                folder_watcher.Path = newPath;
        }

        /// <summary>
        /// Looks up the watcher by exact Path. It clears its notify filter, detaches the four
        /// handlers that CreateFileWatcher attached, and drops it from the list.
        /// </summary>
        private void RemoveFileWatcher(string path)
        {
            var fsw = file_watcher_list.Find((f) => f.Path == path);
            if (fsw != null)
            {
                fsw.NotifyFilter = 0;
                fsw.Renamed -= file_Renamed;
                fsw.Created -= file_Handler;
                fsw.Changed -= file_Handler;
                fsw.Deleted -= file_Handler;
                file_watcher_list.Remove(fsw);
            }
        }

        /// <summary>
        /// Same as RemoveFileWatcher for the folder list. It detaches only three handlers, because
        /// folder watchers never subscribe to Changed.
        /// </summary>
        private void RemoveFolderWatcher(string path)
        {
            var fsw = folder_watcher_list.Find((f) => f.Path == path);
            if (fsw != null)
            {
                fsw.NotifyFilter = 0;
                fsw.Renamed -= folder_Renamed;
                fsw.Created -= folder_Handler;
                fsw.Deleted -= folder_Handler;
                folder_watcher_list.Remove(fsw);
            }
        }

        /// <summary>
        /// The watcher reports file name changes, size changes and last-write changes anywhere
        /// below path, with a 65536-byte internal buffer. If any step throws, for example on a
        /// missing path, the error is logged and the watcher is not added to the list.
        /// </summary>
        private void CreateFileWatcher(string path)
        {
            try
            {
                file_watcher = new FileSystemWatcher();
                file_watcher.InternalBufferSize = 64 * 1024;
                file_watcher.Path = path;
                file_watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite;
                file_watcher.Renamed += file_Renamed;
                file_watcher.Created += file_Handler;
                file_watcher.Changed += file_Handler;
                file_watcher.Deleted += file_Handler;
                file_watcher.IncludeSubdirectories = true;
                // Raising is enabled only after the path, filter and handlers are set.
                file_watcher.EnableRaisingEvents = true;
                file_watcher_list.Add(file_watcher);
            }
            catch (Exception ex)
            {
                this.LogE("Path: {0}", ex, path);
            }
        }

        /// <summary>
        /// DirectoryName is the only filter, so this watcher reports folder creation, deletion and
        /// renaming, never content changes.
        /// </summary>
        private void CreateFolderWatcher(string path)
        {
            try
            {
                folder_watcher = new FileSystemWatcher();
                folder_watcher.InternalBufferSize = 64 * 1024;
                folder_watcher.Path = path;
                folder_watcher.NotifyFilter = NotifyFilters.DirectoryName;
                folder_watcher.Renamed += folder_Renamed;
                folder_watcher.Created += folder_Handler;
                folder_watcher.Deleted += folder_Handler;
                folder_watcher.IncludeSubdirectories = true;
                folder_watcher.EnableRaisingEvents = true;
                folder_watcher_list.Add(folder_watcher);
            }
            catch (Exception ex)
            {
                this.LogE("Path: {0}", ex, path);
            }
        }

        /// <summary>
        /// Public so callers can start watching a symlink target after ReInit. The path must match
        /// the watcher Path exactly for RemoveWatchersForSymlink to find it later.
        /// </summary>
        public void CreateWatchersForSymlink(string path)
        {
            CreateFileWatcher(path);
            CreateFolderWatcher(path);
        }

        public void RemoveWatchersForSymlink(string path)
        {
            RemoveFileWatcher(path);
            RemoveFolderWatcher(path);
        }

        /// <summary>
        /// Hands the event to the single-concurrency factory and returns without waiting.
        /// Non-rename events carry an empty old path.
        /// </summary>
        private void file_Handler(object sender, FileSystemEventArgs e)
        {
            _commonTaskFactory.StartNew(() =>
            {
                CommonHandler(e.FullPath, "", (int)EsFileType.File, e.ChangeType);
            });
        }

        /// <summary>
        /// Same as file_Handler, but also passes the rename's old full path.
        /// </summary>
        private void file_Renamed(object sender, RenamedEventArgs e)
        {
            _commonTaskFactory.StartNew(() =>
            {
                CommonHandler(e.FullPath, e.OldFullPath, (int)EsFileType.File, e.ChangeType);
            });
        }

        private void folder_Handler(object sender, FileSystemEventArgs e)
        {
            _commonTaskFactory.StartNew(() =>
            {
                CommonHandler(e.FullPath, "", (int)EsFileType.Folder, e.ChangeType);
            });
        }

        private void folder_Renamed(object sender, RenamedEventArgs e)
        {
            _commonTaskFactory.StartNew(() =>
            {
                CommonHandler(e.FullPath, e.OldFullPath, (int)EsFileType.Folder, e.ChangeType);
            });
        }

        /// <summary>
        /// Normalizes both paths and returns early for hidden items. For accepted events it signals
        /// IsCanStartTask false and starts EventsHandler. It then drops items already in progress,
        /// checking the old path too for renames, and appends the rest to NotFilteredQueue with a
        /// UTC timestamp. Any exception is logged and swallowed, so a bad path loses only that one
        /// event.
        /// </summary>
        private void CommonHandler(string _path, string _oldpath, int type, WatcherChangeTypes action)
        {
            try
            {
                Logger.Debug(" =============================== Action: {0}, Path: {1} ({2})", action, _path, _oldpath);
                string path = Path.GetFullPath(_path);
                // An empty old path stays empty, because Path.GetFullPath throws on an empty
                // string.
                string oldpath = string.IsNullOrEmpty(_oldpath) ? "" : Path.GetFullPath(_oldpath);

                bool fileInProgress = false;

                lock (oLockCommonHandler)
                {
                    // FilterQueue runs this same check again later, with true as the last
                    // argument.
                    if (FSUtil.isFileHidden(path, oldpath, false))
                    {
                        return;
                    }

                    // Fire-and-forget on the thread pool. It is sent for every non-hidden event,
                    // including ones dropped below as in progress.
                    Task.Run(() =>
                    {
                        _messenger.Send(new FileSystemWatcherMessage
                        {
                            IsCanStartTask = false
                        });
                    });

                    // Not awaited, and given the raw paths rather than the normalized ones.
                    Task.Run(() =>
                    {
                        EventsHandler(_path, _oldpath, action);
                    });

                    var relativePath = path.Substring(_rootPath.Length);

                    fileInProgress = FilesInProgressUtil.Instance.IsFileInProgress(relativePath);
                    // The length test keeps the Substring from throwing on the empty old path of
                    // non-rename events, or on old paths shorter than the root.
                    if (!fileInProgress && action == WatcherChangeTypes.Renamed && oldpath.Length > _rootPath.Length)
                    {
                        var oldRelativePath = oldpath.Substring(_rootPath.Length);
                        fileInProgress = FilesInProgressUtil.Instance.IsFileInProgress(oldRelativePath);
                    }
                    if (fileInProgress)
                    {
                        return;
                    }
                    SystemWatcherItem qle;
                    qle = new SystemWatcherItem()
                    {
                        Action = action,
                        Path = path,
                        OldPath = oldpath,
                        Type = type,
                        EventTime = DateTime.UtcNow
                    };
                    // Taken while oLockCommonHandler is already held. The filter thread takes
                    // oLockNFQ alone, so there is only one nesting order.
                    lock (oLockNFQ)
                    {
                        fIsNFQEventHappened = true;
                        // The filter thread measures the 5-second quiet interval from this time.
                        fLastNFQEventTime = DateTime.UtcNow;
                        NotFilteredQueue.Add(qle);
                    }
                }

            }
            catch (Exception ex2)
            {
                Logger.Error(ex2);
            }
        }

        //обработка событий вне заданного временного интервала
        private void EventsHandler(string _path, string _oldpath, WatcherChangeTypes action)
        {
            bool flag = false;
            if (action == WatcherChangeTypes.Created)
            {
                flag = true;
            }
            else
            {
                var _oldpathLow = _oldpath.ToLower();
                //MS Office: при сохранении файла создается временный файл, потом идет переименование
                if (action == WatcherChangeTypes.Renamed && (_oldpathLow.EndsWith(".tmp") || _oldpathLow.StartsWith("~$")))
                {
                    flag = true;
                }
                else
                {
                    var flag2 = false;
                    foreach (FileSystemWatcher f in folder_watcher_list)
                    {
                        string fpath = f.Path;
                        // The trailing backslash keeps C:\Sync from matching C:\SyncOther\x.
                        if (!fpath.EndsWith("\\"))
                            fpath = fpath + "\\";
                        if (action == WatcherChangeTypes.Renamed && _oldpathLow.StartsWith(fpath))
                        {
                            flag2 = true;
                            break;
                        }
                    }
                    // With no folder watchers, for example before ReInit, only the Created and
                    // temp-file rename cases send the message.
                    flag = folder_watcher_list.Count > 0 && !flag2;
                }
            }
            if (flag)
            {
                _messenger.Send(new FileCreatedMessage(_path));
            }
        }

        /// <summary>
        /// Runs until an abort exception. Each loop tick waits about one second. Filtering happens
        /// when events are pending and either more than 5 seconds have passed since the last one,
        /// or more than 5 minutes since the burst was first seen. One event at t=0 is filtered on
        /// the first tick after t=5s. Events every 2 seconds never leave a 5-second gap, so the
        /// 5-minute limit forces a pass.
        /// </summary>
        private void FSWQueueFilter_Thread()
        {
            Logger.SetCurrentThreadName("FilterTimer");
            if (fIsFilteringThreadRun)
            {
                this.LogI("already running, skip...");
            }
            fIsFilteringThreadRun = true;
            this.LogI("start");
            try
            {
                bool fFilteringHappen = false;
                // Backdating by one minute puts the quiet interval above 5 seconds from the start.
                fLastNFQEventTime = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(1));
                fFirstNFQEventTime = DateTime.MinValue;

                while (true)
                {
                    if (isAllLoggingFSW)
                    {
                        lock (oLockNFQ)
                        NotFilteredQueue.ForEach(nfq =>
                        {
                            this.LogI("-------------------NotFilteredQueue: Action - {0}, {1}", nfq.Action.ToString(), nfq.Path);
                        });
                    }

                    bool fFilterSomething = false;

                    try
                    {
                        TimeSpan dTimeDelta;
                        TimeSpan dTimeDeltaFirst;
                        lock (oLockNFQ)
                        {
                            // The burst start is the tick time that first sees a pending event,
                            // not the event's own time. So the 5-minute limit counts from up to
                            // about a second after the first event.
                            if (fIsNFQEventHappened && fFirstNFQEventTime == DateTime.MinValue)
                            {
                                fFirstNFQEventTime = DateTime.UtcNow;
                            }
                            dTimeDelta = DateTime.UtcNow.Subtract(fLastNFQEventTime);
                            // While the start is still MinValue this difference is huge. It only
                            // matters when an event is pending, and that case stamps the start
                            // just above.
                            dTimeDeltaFirst = DateTime.UtcNow.Subtract(fFirstNFQEventTime);
                            fFilterSomething = fIsNFQEventHappened && (dTimeDelta > sFilterTimerDelay || dTimeDeltaFirst > sFilterHardDelay);
                        }
                        bool fQueueFiltered = false;
                        if (fFilterSomething)
                        {
                            this.LogI("Filtering time happen - " + dTimeDelta + " sec");

                            var swiDummyEventsForLog = new List<SystemWatcherItem>();
                            int nfqCountAfterFiltration = 0;
                            lock (oLockNFQ)
                            {
                                // Dummy events are copied out for logging and removed under the
                                // same lock, so CommonHandler cannot add between the two steps.
                                swiDummyEventsForLog = NotFilteredQueue.FindAll(nfq => IsDummyNFQEvent(nfq));
                                NotFilteredQueue.RemoveAll(nfq => IsDummyNFQEvent(nfq));
                                nfqCountAfterFiltration = NotFilteredQueue.Count;
                                // If only dummies were present, the pending flag goes false and
                                // the thread goes back to waiting.
                                fIsNFQEventHappened = (nfqCountAfterFiltration > 0);
                            }

                            if (nfqCountAfterFiltration == 0)
                            {
                                // Мы что-то отфильтровали, но там были только пустышки
                                this.LogI("------------------No real events in NFQ, sleeping!");

                                foreach (SystemWatcherItem nfq in swiDummyEventsForLog)
                                {
                                    this.LogI("-------------------Dummy SWI Item: Action - {0}, {1}", nfq.Action.ToString(), nfq.Path);
                                }
                            }
                            else
                            {
                                // Мы что-то действительно отфильтровали
                                fQueueFiltered = true;
                                fFilteringHappen = true;
                                // Runs on this thread, so polling pauses until it returns.
                                // CommonHandler keeps appending to the queue meanwhile.
                                FilterQueue();

                                // Reset only after a real pass, so the next burst gets its own
                                // 5-minute limit.
                                fFirstNFQEventTime = DateTime.MinValue;
                            }
                        } //if (fFilterSomething)

                        // On every tick with no pass of its own, and no FilterQueue running, it
                        // sends IsCanStartTask true. That is roughly once a second while idle.
                        if (!fQueueFiltered)
                        {
                            lock (oLockNFQFiltering)
                            {
                                if (!fIsNFQFiltering)
                                {
                                    Task.Run(() =>
                                    {
                                        _messenger.Send(new FileSystemWatcherMessage
                                        {
                                            IsCanStartTask = true
                                        });
                                    });
                                }
                            }
                        }

                    }
                    catch (Exception ex2)
                    {
                        // An abort exception ends the loop. Any other exception is logged, and
                        // polling resumes after the sleep.
                        if (ex2 is ThreadAbortException)
                        {
                            Logger.Error(ex2);
                            break;
                        }
                        Logger.Error(ex2);
                    }
                    finally
                    {
                        // Сбрасываем fFilteringHappen, если мы отфильтровали не до конца
                        if (fFilteringHappen && !fFilterSomething)
                        {
                            fFilteringHappen = false;
                        }
                    }
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Cleared however the thread body ends, whether by abort or by an outer exception.
                fIsFilteringThreadRun = false;
            }
        }

        /// <summary>
        /// An event counts as a no-op in two cases. One is a Changed event on a folder, or on a
        /// path that is now a directory or is no longer a file. The other is a Created event
        /// directly under the root. With root C:\Sync\, creating C:\Sync\new.txt gives new.txt,
        /// which has no backslash, so it is a dummy. C:\Sync\Site\new.txt is kept. The disk is
        /// checked at call time, so one event can be judged differently on a later call.
        /// </summary>
        private bool IsDummyNFQEvent(SystemWatcherItem swi)
        {
            return (
                           swi.Action == WatcherChangeTypes.Changed && (
                               swi.IsFolder ||
                               Directory.Exists(swi.Path) ||
                               !File.Exists(swi.Path)
                           )
                       ) ||
                       (
                           swi.Action == WatcherChangeTypes.Created && swi.Path.Substring(_rootPath.Length).IndexOf("\\") == -1
                       );
        }

        /// <summary>
        /// Only one run is allowed at a time. The run cancels every queued upload and takes those
        /// items back, drains NotFilteredQueue, and converts each remaining event into a
        /// FilesInProgress entry in that list. The list always goes back to the upload queue in the
        /// inner finally, even after an error. Errors are logged by the outer catch, and the
        /// closing finally clears the running flag and sends IsCanStartTask true.
        /// </summary>
        private void FilterQueue()
        {
            this.LogI("---------------- FilterQueue: start");
            lock (oLockNFQFiltering)
            {
                if (fIsNFQFiltering)
                {
                    this.LogI("---------------- FilterQueue: already running, skip... ");
                    return;
                }
                else
                {
                    fIsNFQFiltering = true;
                }
            }
            try
            {
                var infoDb = DownloadsDb;
                if (infoDb == null)
                {
                    this.LogE("Database not found: Downloads - {0}", (infoDb != null) ? "Found" : "NOT FOUND");
                    // Pending events are discarded here. The upload queue is untouched, because
                    // nothing has been cancelled yet at this point.
                    NotFilteredQueue.Clear();
                    return;
                }

                var uploadService = UploadQueueService;
                // Every new entry below is appended to this list. The finally at
                // EnqueueUploadItems hands it back even if processing throws, so cancelled uploads
                // are not lost.
                var inPrgList_backup = uploadService.CancelAllQueuedUploadItems();
                // A separate list holding the same item objects as they were before any additions.
                // The delete check uses it, and name rewrites made to the shared items show
                // through it.
                List<ESFiles> squeue = new List<ESFiles>(inPrgList_backup);
                try
                {
                    List<SystemWatcherItem> notfiltered = new List<SystemWatcherItem>();
                    lock (oLockNFQ)
                    {
                        // Taking a copy and clearing under the lock lets CommonHandler keep
                        // filling a fresh queue while this batch is processed.
                        notfiltered.AddRange(NotFilteredQueue);
                        NotFilteredQueue.Clear();
                        fIsNFQEventHappened = false;
                    }

                    // Declared outside the loop so the catch knows which item failed.
                    int i = 0;
                    try
                    {
                        this.LogI("------------------------------- SWI count: {0}", notfiltered.Count);
                        for (int n = 0; n < notfiltered.Count; n++)
                        {
                            this.LogI("------------------------------- SWI item: Action - {0}; {1} {2}", notfiltered[n].Action.ToString(), notfiltered[n].Path,
                                notfiltered[n].Action == WatcherChangeTypes.Renamed ? "(" + notfiltered[n].OldPath + ")" : "");
                        }

                        for (i = 0; i < notfiltered.Count; i++)
                        {
                            SystemWatcherItem swi = notfiltered[i];
                            var act = swi.Action;
                            // Checked again because the disk may have changed since the event was
                            // queued. The hidden check looks at the old path only for renames.
                            if (!FSUtil.isFileHidden(swi.Path, (swi.Action == WatcherChangeTypes.Renamed) ? swi.OldPath : "", true)
                                && !IsDummyNFQEvent(swi))
                            {
                                bool flag = true;
                                string _path = swi.Path;
                                string _oldpath = swi.OldPath;
                                string relpath = _path.Remove(0, _rootPath.Length);
                                // Non-rename events have an empty old path, which stays empty
                                // instead of being cut.
                                string oldrelpath = _oldpath.Equals("") ? "" : _oldpath.Remove(0, _rootPath.Length);
                                Logger.LogI("------------------------------ FullPath: {0}", _path);
                                string fName = Path.GetFileName(_path);

                                DateTime lMDate = DateTime.MinValue;
                                long lSize = -1;
                                // Items recorded as opened files are skipped entirely.
                                if (infoDb.ExistsOpenedFileByRelPath(relpath))
                                {
                                    Logger.LogI("------------------------------- Found in OpenedFiles - {0}", relpath);
                                    continue;
                                }

                                // The item is gone from disk, or a delete points at a file that is
                                // not in the database. In that case it may sit inside a folder the
                                // server renamed (a server event of a rename, FolderSyncTask's
                                // Move). If so, the path is rewritten to the new name.
                                if ((swi.Action == WatcherChangeTypes.Deleted && !infoDb.ExistsFile(relpath)) ||
                                    (
                                        swi.Action != WatcherChangeTypes.Deleted &&
                                        (
                                            (!swi.IsFolder && !File.Exists(_path))
                                            ||
                                            (swi.IsFolder && !Directory.Exists(_path))
                                        )
                                    ))
                                {
                                    // Renames are matched by their old relative path and
                                    // everything else by the current one. A match is a server Move
                                    // event whose OldName is a folder prefix of that path.
                                    List<ServerChangeEvent> relatedSCEs;
                                    if (swi.Action == WatcherChangeTypes.Renamed)
                                    {
                                        relatedSCEs = infoDb.FindAllServerEvents(f => oldrelpath.StartsWith(f.OldName + "\\") && f.EventAction == QueueFileAction.Move);
                                    }
                                    else
                                    {
                                        relatedSCEs = infoDb.FindAllServerEvents(f => relpath.StartsWith(f.OldName + "\\") && f.EventAction == QueueFileAction.Move);
                                    }
                                    // Sorting OldName in descending order puts deeper folders
                                    // first. For Docs\Old\a.txt, both Docs and Docs\Old match, and
                                    // Docs\Old wins.
                                    relatedSCEs.Sort((f1, f2) => f2.OldName.CompareTo(f1.OldName));
                                    if (relatedSCEs.Count > 0)
                                    {
                                        // With OldName Docs\Old and Name Docs\New, a queued item
                                        // Docs\Old\a.txt is renamed to Docs\New\a.txt. The same
                                        // prefix swap is then applied to this event's relative
                                        // paths.
                                        var firstSCE = relatedSCEs[0];
                                        foreach (var file in inPrgList_backup)
                                        {
                                            // This rewrites the name of each queued item that lies
                                            // under the renamed folder, using the matched prefix
                                            // length.
                                            if (file.Name == firstSCE.OldName || file.Name.StartsWith(firstSCE.OldName + "\\"))
                                                file.Name = firstSCE.Name + file.Name.Substring(firstSCE.OldName.Length);
                                            // For queued rename items, the old name is rewritten
                                            // too when it lies under the moved folder.
                                            if (file.Action == (int)FilesInProgressAction.RenamedMoved && file.OldName != null
                                                && (file.OldName == firstSCE.OldName || file.OldName.StartsWith(firstSCE.OldName + "\\")))
                                            {
                                                file.OldName = firstSCE.Name + file.OldName.Substring(firstSCE.OldName.Length);
                                            }
                                        }
                                        relpath = firstSCE.Name + relpath.Substring(firstSCE.OldName.Length);
                                        if (swi.Action == WatcherChangeTypes.Renamed)
                                        {
                                            oldrelpath = firstSCE.Name + oldrelpath.Substring(firstSCE.OldName.Length);
                                        }
                                    }
                                }

                                // The timestamp and size stay at MinValue and -1 when the item is
                                // gone or cannot be read.
                                if (File.Exists(_path))
                                {
                                    try
                                    {
                                        lMDate = File.GetLastWriteTimeUtc(_path);
                                    }
                                    catch { } //тут идет ошибка: то нет доступа, то файл уже куда-то удален и переименован.

                                    try
                                    {
                                        FileInfo fi = new FileInfo(_path);
                                        lSize = fi.Length;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (Directory.Exists(_path))
                                {
                                    try
                                    {
                                        lMDate = Directory.GetLastWriteTimeUtc(_path);
                                    }
                                    catch { }
                                }

                                // Watcher actions map to queue actions: Created becomes Added plus
                                // BeforeUpload, and Changed becomes Changed plus BeforeUpload.
                                // Deleted becomes Deleted plus BeforeDownload, and Renamed becomes
                                // RenamedMoved plus Rename.
                                int qfileAction = -1;
                                QueueFileAction qTransferAction = 0;
                                switch (swi.Action)
                                {
                                    case WatcherChangeTypes.Created:
                                        qfileAction = (int)FilesInProgressAction.Added;
                                        qTransferAction = QueueFileAction.BeforeUpload;
                                        break;

                                    case WatcherChangeTypes.Changed:
                                        qfileAction = (int)FilesInProgressAction.Changed;
                                        qTransferAction = QueueFileAction.BeforeUpload;
                                        break;

                                    case WatcherChangeTypes.Deleted:
                                        qfileAction = (int)FilesInProgressAction.Deleted;
                                        qTransferAction = QueueFileAction.BeforeDownload;
                                        break;

                                    case WatcherChangeTypes.Renamed:
                                        qfileAction = (int)FilesInProgressAction.RenamedMoved;
                                        qTransferAction = QueueFileAction.Rename;
                                        break;
                                }

                                // Three kinds of item are skipped: items under Shared In or Shared
                                // Out, items directly in the root where the file name equals the
                                // relative path, and items not under any configured storage.
                                if (isSharedInOut(relpath) || fName.Equals(relpath) || !siteExist(relpath))
                                {
                                    continue;
                                }

                                // A rename away from a .tmp file is treated as a content change of
                                // the target, with no old name. This is the save-by-rename case
                                // EventsHandler also recognizes.
                                if (qfileAction == (int)FilesInProgressAction.RenamedMoved && swi.OldPath.ToLower().EndsWith(".tmp"))
                                {
                                    qfileAction = (int)FilesInProgressAction.Changed;
                                    qTransferAction = QueueFileAction.BeforeUpload;
                                    oldrelpath = "";
                                }

                                // A delete is kept only if the item is known somewhere. That means
                                // the database, the items taken back from the upload queue, or the
                                // current list, either by exact name or as something below a
                                // listed folder. With an entry Docs, a delete of Docs\a.txt is
                                // kept.
                                if (swi.Action == WatcherChangeTypes.Deleted)
                                {
                                    var exCacheFile = infoDb.ExistsFile(relpath);
                                    if (!exCacheFile)
                                        exCacheFile = squeue.Exists((f) => f.Name == relpath);
                                    if (!exCacheFile)
                                        exCacheFile = inPrgList_backup.Exists((f) => f.Name == relpath || relpath.StartsWith(f.Name + "\\"));

                                    if (!exCacheFile)
                                        continue;
                                }

                                List<ESFiles> nextFileList = null;

                                // Looks up the storage settings that own this relative path.
                                // siteExist above has already required a storage-name prefix.
                                StorageSettings ss = (SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance as DorviVio.Windows.Common.Config.Configuration)
                                    .GetSiteByRelativePath(relpath);
                                if (ss != null)
                                {
                                    var isSharepoint = ss.IsSharepoint;
                                }

                                if (flag)
                                {
                                    // Adds and changes are dropped when the sync options for the
                                    // item's server path report it as not synced. Deletes below
                                    // make the same check with true as the second argument.
                                    if (qfileAction == (int)FilesInProgressAction.Added || qfileAction == (int)FilesInProgressAction.Changed)
                                    {
                                        var serverPath = ss.GetServerPath(relpath, false);
                                        if (!infoDb.FindOneSyncOptionsIsSyncedByUrl(serverPath, false).IsSynced)
                                        {
                                            continue;
                                        }
                                    }

                                    if (qfileAction == (int)FilesInProgressAction.Deleted)
                                    {
                                        var serverPath = ss.GetServerPath(relpath, false);
                                        if (!infoDb.FindOneSyncOptionsIsSyncedByUrl(serverPath, true).IsSynced)
                                        {
                                            this.LogI("Found in Excluded folders item: " + relpath);
                                            continue;
                                        }
                                        else
                                        {
                                            if (!swi.IsFolder)
                                            {
                                                // A deleted file with a recorded conflict is queued
                                                // as a Conflict instead. Its conflict record is
                                                // removed from the database right away, before the
                                                // list is enqueued.
                                                if (infoDb.ExistsConflictFile(relpath))
                                                {
                                                    qfileAction = (int)FilesInProgressAction.Conflict;
                                                    qTransferAction = QueueFileAction.Conflict;
                                                    infoDb.RemoveConflictFile(relpath);
                                                }
                                            }

                                            //Children
                                            var ChildrenByDeletedItemFile = infoDb.FindAllFilesStartsWith(relpath + "\\");
                                            ChildrenByDeletedItemFile.Sort((t1, t2) => t2.Name.CompareTo(t1.Name));
                                            foreach (ESFiles innerFile in ChildrenByDeletedItemFile)
                                            {
                                                var isAlreadyInQueue = (inPrgList_backup.Find(fl => fl.Name == innerFile.Name && fl.Action == (int)FilesInProgressAction.Deleted) != null);
                                                if (!isAlreadyInQueue)
                                                {
                                                    inPrgList_backup.Add(new FilesInProgress()
                                                    {
                                                        FileName = innerFile.FileName,
                                                        Name = innerFile.Name,
                                                        OldName = innerFile.OldName,
                                                        Action = qfileAction,
                                                        FileAction = qTransferAction,
                                                        LocalLMT = innerFile.LocalLMT,
                                                        LocalSize = innerFile.LocalSize,
                                                        Type = innerFile.IsFolder ? (int)EsFileType.Folder : (int)EsFileType.File,
                                                        EventSource = ESFiles.SYSTEM_WATCHER_EVENT,
                                                    });
                                                }
                                            }

                                        }
                                    }

                                    // The event's own entry is appended after any children added
                                    // above.
                                    inPrgList_backup.Add(new FilesInProgress()
                                    {
                                        FileName = fName,
                                        Name = relpath,
                                        OldName = oldrelpath,
                                        Action = qfileAction,
                                        FileAction = qTransferAction,
                                        LocalLMT = lMDate,
                                        LocalSize = lSize,
                                        Type = swi.Type,
                                        EventSource = ESFiles.SYSTEM_WATCHER_EVENT,
                                    });
                                }
                                if (nextFileList != null && nextFileList.Count > 0)
                                {
                                    foreach (ESFiles file in nextFileList)
                                    {
                                        flag = Change(inPrgList_backup, file.Name);
                                        if (flag)
                                        {
                                            inPrgList_backup.Add(file);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Puts the failed item and everything after it back at the front of the
                        // queue, ahead of newer events, so the next pass retries them in order. It
                        // then rethrows with the item's index and paths. The inner finally still
                        // re-enqueues the list, and the outer catch logs the error.
                        SystemWatcherItem swi = null;
                        if (i < notfiltered.Count)
                        {
                            lock (oLockNFQ)
                            {
                                NotFilteredQueue.InsertRange(0, notfiltered.Skip(i));
                            }
                            swi = notfiltered[i];
                        }
                        string exMsg = "Error processing NFQ at item at: " + i + " of " + notfiltered.Count + " items";
                        if (swi != null)
                            exMsg = exMsg + "; Path: " + swi.Path + ", OldPath: " + swi.OldPath + ", Action: " + swi.Action;
                        throw new Exception(exMsg, ex2);
                    }

                    // Logs the full list about to be handed back, including the items that were
                    // taken back from the upload queue.
                    this.LogI("-------------------------------Filtered queue count: " + inPrgList_backup.Count());
                    foreach (ESFiles file in inPrgList_backup)
                    {
                        this.LogI("-------------------------------Filtered queue item: Action - {0}; {1} {2}", file.FileAction.ToString(), file.Name,
                            (file.Action == (int)FilesInProgressAction.RenamedMoved) ? "(" + file.OldName + ")" : "");
                    }

                }
                finally
                {
                    uploadService.EnqueueUploadItems(inPrgList_backup, _rootPath, SyncType.FSW);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Cleared in the finally, so a failed run does not block later runs.
                lock (oLockNFQFiltering)
                {
                    fIsNFQFiltering = false;
                }
                // Sent after every run, whether it succeeded or failed.
                Task.Run(() =>
                {
                    _messenger.Send(new FileSystemWatcherMessage
                    {
                        IsCanStartTask = true
                    });
                });
                this.LogI("---------------- FilterQueue: end");
            }
        }

        /// <summary>
        /// Walks the list from the end, which keeps earlier indexes valid after a removal. It
        /// removes Added and Changed entries for relpath until it meets a Deleted or RenamedMoved
        /// entry for that path, then stops. The result is always true.
        /// </summary>
        private bool Change(List<ESFiles> FilteredQueue, string relpath)
        {
            bool TestNewCondition = true;
            for (int i = FilteredQueue.Count() - 1; i >= 0; i--)
            {
                ESFiles f = FilteredQueue.ElementAt(i);
                if (f.Name == relpath)
                {
                    if (f.Action == (int)FilesInProgressAction.Deleted || f.Action == (int)FilesInProgressAction.RenamedMoved)
                        break;
                    else if (f.Action == (int)FilesInProgressAction.Added || f.Action == (int)FilesInProgressAction.Changed)
                    {
                        FilteredQueue.Remove(f);
                    }
                }
            }
            return TestNewCondition;
        }

        /// <summary>
        /// The match is case-insensitive and needs the trailing backslash. Shared In\a.txt matches,
        /// but the folder Shared In itself does not.
        /// </summary>
        private bool isSharedInOut(string relpath)
        {
            return relpath.StartsWith("Shared In\\", StringComparison.CurrentCultureIgnoreCase) ||
                relpath.StartsWith("Shared Out\\", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Reads the configuration instance under its lock, then requires a storage name plus a
        /// backslash as prefix. With a storage Site, Site\a.txt passes, but Site alone does not.
        /// </summary>
        private bool siteExist(string relpath)
        {
            DorviVio.Windows.Common.Config.Configuration cfg = null;
            lock (DorviVio.Windows.Common.Config.Configuration.oldLock)
            {
                cfg = DorviVio.Windows.Common.Config.Configuration.Instance;
            }
            return cfg.Storages.Exists(s => relpath.StartsWith(s.Name + "\\"));
        }
    }

}
