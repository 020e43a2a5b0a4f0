/*
 * Follows one storage document through an editing session in its associated desktop application.
 * Run starts the application, or on reopen finds a window already showing the document, records
 * the document's windows in FileWindowOptions and an opened-file row in the downloads database,
 * then polls every 500 ms until no tracked window or process is left; FinishTask then queues a
 * Close activity item carrying the modified, saved-as and check-out flags. Meanwhile a
 * FileSystemWatcher marks the file modified, and created-file messages plus window-title changes
 * drive DocumentWindowRenamed, which spots a save under a new name and moves LocalPath,
 * StorageItem and the database rows to it.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Interfaces.Tasks.FileOpen;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.Tasks.Models;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Messages.FileSystemWatcher;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common;
using GalsaRio.Common.Locked;
using GalsaRio.Common.Utils;
using GalsaRio.Common.WinApi;
using GalsaRio.Log;
using GalsaRio.PostSharp.Aspects;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using IFileActivityHandler = DorviVio.Windows.Sync.Interfaces.IFileActivityHandler;
using IOpenedFilesHandler = DorviVio.Windows.Sync.Interfaces.IOpenedFilesHandler;

namespace DorviVio.Windows.Explorer.Tasks.FileOpen
{
    /// <summary>
    /// One instance per opened document. Run is the entry point. FinishTask and the Completed event
    /// end the session. LocalPath, StorageItem and Parameters can be replaced mid-session when the
    /// document is saved under another name.
    /// </summary>
    public class FileOpenTask : IFileOpenTask
    {
        /// <summary>
        /// Watches only the file named by LocalPath inside its folder. CreateFileWatcher builds it,
        /// and RemoveFileWatcher drops and disposes it when the session moves to a renamed file.
        /// </summary>
        private FileSystemWatcher fileWatcher;
        /// <summary>
        /// Becomes the IsModified flag of the Close item. It is set by any non-hidden watcher
        /// event, by Parameters.IsLocalFileNewer, by a timestamp or size mismatch on reopen, and
        /// after a rename. It is never reset.
        /// </summary>
        private bool isFileWasChanged;
        /// <summary>
        /// Set only by ProcessDocumentRename, after the old document's Close item has been queued.
        /// Only Close items built later carry IsSavedAs as true.
        /// </summary>
        private bool isFileSavedAs;
        /// <summary>
        /// Path sent in FileFinishedMessage. On a reopen an already set value is kept. FinishTask
        /// sets it back to null at the end of each run, whether or not the run threw.
        /// </summary>
        private string _finishedFilePath;

        private IFileActivityHandler _fileActivityHandler;
        private IOpenedFilesHandler _openedFilesHandler;
        private IDbContextHelper _dbContextHelper;
        /// <summary>
        /// Resolved by name from the lifetime scope. This class only stops it: when the last window
        /// goes away and after Run's polling loop ends.
        /// </summary>
        private Sync.Interfaces.ITimer _watchDogTimer;
        private CommonService _commonService;
        private SyncCommonService _syncCommonService;
        private WinEventHookHandler _winEventHookHandler;
        protected IMessenger _messenger;
        protected IApplication _app;
        /// <summary>
        /// The process picked by RunAssociateAppAndCatchWindow, which may differ from the one
        /// Process.Start returned. ProcessDetectedWindow uses it as a last source for the
        /// associated application name.
        /// </summary>
        private Process AppProcess;

        /// <summary>
        /// Raised through InvokeCompleted at the end of each FinishTask run.
        /// </summary>
        public event Action<IFileOpenTask> Completed;

        protected ShellHookWindowHandler ShellHookWindowHandler { get; }
        /// <summary>
        /// Storage root folder. Relative paths are cut from local paths by removing RootPath.Length
        /// characters, so tracked paths are expected to start with it.
        /// </summary>
        protected string RootPath => _commonService.RootPath;
        public string LocalPath { get; private set; }
        public StorageItem StorageItem { get; private set; }
        public OpenFileParameters Parameters { get; private set; }
        /// <summary>
        /// A fresh snapshot built on each read from the current StorageItem and LocalPath. After a
        /// rename it therefore describes the new file.
        /// </summary>
        public OpenedFile OpenedFileInfo =>
            new OpenedFile
            {
                FileUrl = this.StorageItem.FileUrl,
                RelPath = this.StorageItem.RelativePath,
                LocalPath = this.LocalPath,
                LastModified = this.StorageItem.Modified,
                Size = this.StorageItem.ServerSize,
            };

        /// <summary>
        /// Watcher events gathered by CommonHandler until the filtering timer drains them as one
        /// batch.
        /// </summary>
        private readonly List<RenamedEventArgs> notFilteredQueue = new List<RenamedEventArgs>();
        /// <summary>
        /// One-shot timer (AutoReset is cleared in the constructor). It fires 500 ms after a first
        /// event starts it, and events arriving before then join the same batch.
        /// </summary>
        private readonly System.Timers.Timer filteringTimer = new System.Timers.Timer(TimeSpan.FromMilliseconds(500).TotalMilliseconds);
        /// <summary>
        /// Tracked document windows keyed by handle. A key of IntPtr.Zero means a process was found
        /// but no window, and Run's loop then follows that process's lifetime instead. Run keeps
        /// polling while this holds any entry.
        /// </summary>
        protected Dictionary<IntPtr, OpenedFileWindowOptions> FileWindowOptions { get; } = new Dictionary<IntPtr, OpenedFileWindowOptions>();

        private readonly LockedBoolean _isFinishing = new LockedBoolean();
        /// <summary>
        /// Gate for DocumentWindowRenamed. It loops until SetValue(true) succeeds, so only one
        /// rename check runs at a time. Run's polling loop skips its window checks while the gate
        /// is held.
        /// </summary>
        private readonly LockedBoolean _isRenaming = new LockedBoolean();
        /// <summary>
        /// Paths reported by FileCreatedMessage during the session, kept as candidate targets of a
        /// save under a new name. CheckCanRemoveUnsyncedFileHandler also reads them to refuse
        /// removal of these files or their folders.
        /// </summary>
        private readonly LockedFilesList createdFiles = new LockedFilesList();

        /// <summary>
        /// COM error codes for which ShowCOMException shows the exception text to the user. Other
        /// COM errors are not shown.
        /// </summary>
        protected readonly List<int> errorsForShowUser = new List<int>
        {
            -2146821993,
        };

        /// <summary>
        /// Taken by CommonHandler and by FilteringTimer_Elapsed while it copies and empties
        /// notFilteredQueue.
        /// </summary>
        private readonly object oLockCommonHandler = new object();
        private readonly object oLockNFQ = new object();

        /// <summary>
        /// Only stores dependencies and prepares the timer and the message hook. No window, watcher
        /// or database work happens until Run is called.
        /// </summary>
        public FileOpenTask(
            StorageItem storageItem, string localPath, FileActivityItemParameters parameters,
            IApplication application,
            IFileActivityHandler fileActivityHandler, IOpenedFilesHandler openedFilesHandler,
            IDbContextHelper dbContextHelper, CommonService commonService, SyncCommonService syncCommonService,
            ShellHookWindowHandler shellHookWindowHandler, WinEventHookHandler winEventHookHandler,
            IMessenger messenger, Autofac.ILifetimeScope resolver
        )
        {
            _app = application;

            _fileActivityHandler = fileActivityHandler;
            _openedFilesHandler = openedFilesHandler;

            _dbContextHelper = dbContextHelper;

            _commonService = commonService;
            _syncCommonService = syncCommonService;

            ShellHookWindowHandler = shellHookWindowHandler;
            _winEventHookHandler = winEventHookHandler;

            _messenger = messenger;

            _watchDogTimer = resolver.ResolveNamed<Sync.Interfaces.ITimer>("WatchDogTimer");

            StorageItem = storageItem;
            LocalPath = localPath;
            // The `as` cast yields null for any other parameter type, and then a default
            // OpenFileParameters is created below. Later code can therefore read Parameters
            // without a null check.
            Parameters = parameters as OpenFileParameters;

            if (Parameters != null)
            {
                Parameters.IsFileOpened = true;
            }
            else
            {
                Parameters = new OpenFileParameters();
            }

            filteringTimer.AutoReset = false;
            filteringTimer.Elapsed += FilteringTimer_Elapsed;

            // Registered on the default messenger rather than the injected one, so a
            // CheckCanRemoveFileMessage sent through Messenger.Default reaches every live task.
            Messenger.Default.Register<CheckCanRemoveFileMessage>(this, CheckCanRemoveUnsyncedFileHandler);
        }

        #region Message Handlers

        /// <summary>
        /// Vetoes removal of a path this session saw being created. The &amp;= keeps an earlier
        /// veto from another handler. Example: FullName "C:\Root\Docs" becomes the prefix
        /// "C:\Root\Docs\". A created "C:\Root\Docs\a.docx" matches, so IsCanRemove turns false,
        /// while "C:\Root\Docs2\b.docx" does not match.
        /// </summary>
        [Log]
        [LogMethod]
        private void CheckCanRemoveUnsyncedFileHandler(CheckCanRemoveFileMessage m)
        {
            CheckCanRemoveFileMessage message = m;

            string fullPathWithSlash = message.FullName;
            if (!fullPathWithSlash.EndsWith(@"\"))
            {
                fullPathWithSlash += @"\";
            }

            // Matches the exact path or anything under it as a folder, ignoring case. Without the
            // added backslash, "Docs2" would wrongly match a removal of "Docs".
            message.IsCanRemove &= !createdFiles.ToList()
                .Exists(f => f.Equals(message.FullName, StringComparison.CurrentCultureIgnoreCase) ||
                    f.StartsWith(fullPathWithSlash, StringComparison.CurrentCultureIgnoreCase));
        }

        #endregion

        /// <summary>
        /// Declared async void, so callers cannot await it. Every exception is handled inside, and
        /// the finally always hands over to FinishTask, including after a failed launch.
        /// </summary>
        [LogMethod]
        public async void Run()
        {
            Logger.SetCurrentThreadName(GetType().Name);
            Logger.Info("LocalPath - {0}", LocalPath);

            FileWindowOptions.Clear();

            try
            {
                // Marks the file as being worked on. FinishTask and ProcessDocumentRename remove
                // the mark.
                FilesInProgressUtil.Instance.AddFileInProgressFullPath(LocalPath);

                // Started before the application launches, so saves made right after opening are
                // already seen and set isFileWasChanged.
                CreateFileWatcher();

                var downloadsDb = _dbContextHelper.DownloadsDb();

                OpenedFile openedFile = downloadsDb.FindOneOpenedFileByUrl(StorageItem.FileUrl);

                // A reopen with an existing database row looks for a window already showing the
                // document instead of launching the application again.
                if (Parameters.IsFileReopen && openedFile != null)
                {
                    DetectOpenedWindow(openedFile);
                }
                else
                {
                    // Detec window for document:
                    await this.RunAssociateAppAndCatchWindow();
                    // ProcessDetectedWindow throws when nothing was found and the file was checked
                    // out. The catch below then shows the error, and finally still closes the
                    // task.
                    ProcessDetectedWindow(AppProcess, FileWindowOptions.Count > 0);
                }

                if (Parameters.IsLocalFileNewer)
                {
                    isFileWasChanged = true;
                }

                // On reopen the check-out flag comes back from the stored row. The local copy
                // counts as changed if its write time or length differs from the server values.
                // Example: local write time 10:05 against server modified 10:00 sets
                // isFileWasChanged.
                if (Parameters.IsFileReopen && !Parameters.WasCheckedOut && openedFile != null)
                {
                    Parameters.WasCheckedOut = openedFile.WasCheckedOut;

                    var fileInfo = new FileInfo(LocalPath);
                    isFileWasChanged = fileInfo.LastWriteTime != StorageItem.ServerModified ||
                                 fileInfo.Length != StorageItem.ServerSize;
                }

                // Only the first tracked window is written to the database row. Dictionary order
                // decides which one that is.
                OpenedFileWindowOptions fileOptions = FileWindowOptions.Count > 0 ? FileWindowOptions.Values.ToList()[0] : null;

                // StorageId falls back to 0 and the window, process and lock fields fall back to 0
                // or false when nothing was detected.
                downloadsDb.AddOpenedFile(new OpenedFile
                {
                    FileUrl = StorageItem.FileUrl,
                    RelPath = LocalPath.Substring(RootPath.Length),
                    StorageId = StorageItem.Root?.StorageInfo?.Id ?? 0,
                    Window = fileOptions?.Handle.ToInt32() ?? 0,
                    WasCheckedOut = Parameters.WasCheckedOut, // #8 upd
                    LastModified = StorageItem.ServerModified.ToUniversalTime(),
                    Size = StorageItem.ServerSize,
                    ProcessId = fileOptions?.ProcessId ?? 0,
                    IsFileLocked = fileOptions?.IsFileLocked ?? false,
                });

                #region Для отслеживания событий по удалению и переименованию текущего файла

                // From here on, files created in the storage area are reported to
                // FileCreatedMessageHandler as possible save-as targets.
                _messenger.Register<FileCreatedMessage>(this, FileCreatedMessageHandler);

                #endregion

                // The session lasts as long as FileWindowOptions has entries. They are removed
                // here when a window dies, or by DocumentWindowDestroyed through the shell hook.
                int count = 0;
                while (FileWindowOptions.Count > 0)
                {
                    await Task.Delay(500);

                    bool isRenaming = _isRenaming.Value;
                    if (isRenaming) // if rename in progress
                    {
                        Logger.Info("File - {1}, _isRenaming: {0}", isRenaming, Path.GetFileName(LocalPath));
                    }
                    else
                    {
                        // Iterates a copy of the keys because entries are removed inside the loop,
                        // and a rename check may add windows to the dictionary at the same time.
                        var hWnds = FileWindowOptions.Keys.ToList();
                        for (int i = 0; i < hWnds.Count; i += 1)
                        {
                            var hWnd = hWnds[i];
                            var options = FileWindowOptions[hWnd];

                            var hWndTitle = WinApiProvider.GetWindowText(hWnd);
                            // The window line is logged only on every tenth pass, about once every
                            // five seconds at 500 ms per pass.
                            if (count % 10 == 0)
                            {
                                Logger.Info("Process - {0}, Window - {1}, File - {2}", options.ProcessId, hWndTitle, Path.GetFileName(LocalPath));
                            }

                            // Проверяем что окно ещё осталось, иначе - удаляем
                            if ((hWnd != IntPtr.Zero && !WinApiProvider.IsWindow(hWnd)) || options.IsClosed)
                            {
                                // Drops a real handle that no longer names a window, or any entry
                                // already marked closed.
                                FileWindowOptions.Remove(hWnd);
                            }
                            else if (hWnd == IntPtr.Zero)
                            {
                                // #5 new
                                int processId = options.ProcessId;
                                // The placeholder entry with no window keeps the session open
                                // while its process lives. A process id of 0 never ends it here.
                                // Once the process is gone, every entry is cleared and the loop
                                // ends.
                                if (processId != 0 && !ProcessUtil.IsProcessAlive(processId))
                                {
                                    FileWindowOptions.Clear();
                                    break;
                                }
                            }
                        }
                    }

                    count += 1;
                }

                // Once the loop ends no tracked window remains, so the watchdog is stopped before
                // finishing.
                _watchDogTimer.Stop();

                // The one-second pause runs before the finally block calls FinishTask.
                await Task.Delay(TimeSpan.FromSeconds(1));

                downloadsDb = null;
                openedFile = null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                // A Win32Exception with native code 1223 is only logged. Every other failure is
                // shown to the user.
                if (ex is Win32Exception wEx && wEx.NativeErrorCode == 1223)
                {
                    // The operation was canceled by the user
                }
                else
                {
                    // Clearing WasCheckedOut here means the Close item built in FinishTask does
                    // not report the file as checked out.
                    if (Parameters != null && Parameters.WasCheckedOut)
                    {
                        Parameters.WasCheckedOut = false;
                    }

                    MessageBox.Show("Error opening file - " + Path.GetFileName(LocalPath) + ":" + Environment.NewLine + Environment.NewLine + ex.Message, MessageBoxEs.Title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            finally
            {
                FinishTask(LocalPath);
            }
        }

        /// <summary>
        /// Detaches the per-window destroyed and renamed hooks and the created-file subscription.
        /// It neither clears FileWindowOptions nor finishes the task, so Run's loop still decides
        /// when the session ends.
        /// </summary>
        [Log]
        public void Cancel()
        {
            foreach (var hWnd in FileWindowOptions.Keys)
            {
                ShellHookWindowHandler.RemoveWindowDestroyedHandler(hWnd);
                _winEventHookHandler.RemoveWindowRenamedHandler(hWnd);
            }
            _messenger.Unregister<FileCreatedMessage>(this, FileCreatedMessageHandler);
        }

        /// <summary>
        /// Runs after Run ends or after a rename with no window left. It also uses async void, and
        /// its work runs on the thread pool. Exceptions are logged, and _finishedFilePath is reset
        /// in either case.
        /// </summary>
        [Log]
        public async void FinishTask(string localPath)
        {
            _isFinishing.SetValue(true);

            await Task.Run(() =>
            {
                try
                {
                    // Outside a reopen the finished path is taken from the argument. On a reopen,
                    // an earlier value is kept unless it is empty.
                    if (Parameters.IsFileReopen == false || string.IsNullOrWhiteSpace(_finishedFilePath))
                    {
                        _finishedFilePath = localPath;
                    }

                    // Removes the in-progress mark for the current LocalPath property, not the
                    // localPath argument. After a rename the two are the same.
                    FilesInProgressUtil.Instance.RemoveFileInProgressFullPath(LocalPath);

                    // The closed document is handed to the activity queue: its close job uploads
                    // the edits, releases the check-out and drops the opened-file record.
                    CreateSaveTask();

                    // No FileFinishedMessage is sent when there is no finished path.
                    if (string.IsNullOrEmpty(_finishedFilePath) == false)
                    {
                        Messenger.Default.Send(new FileFinishedMessage(StorageItem, Parameters.IsFileReopen, _finishedFilePath));
                    }

                    InvokeCompleted();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }

                _finishedFilePath = null;
            });
        }

        /// <summary>
        /// Virtual hook for subclasses. Exceptions from Completed subscribers are logged and not
        /// passed on to the thread-pool task that calls this.
        /// </summary>
        protected virtual void InvokeCompleted()
        {
            try
            {
                Completed?.Invoke(this);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #region Files catching

        /// <summary>
        /// Collects files created in the storage area while the document is open, and checks
        /// whether one is the document saved under a new name. The document's own path is ignored.
        /// </summary>
        protected virtual void FileCreatedMessageHandler(FileCreatedMessage message)
        {
            string fullPath = message.Path;
            if (LocalPath.Equals(fullPath, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            Logger.Info(" ############### File created, filePath: '{0}'", fullPath);

            // TryAdd refuses a path already listed, so each created path gets only one background
            // check until it is removed again.
            if (createdFiles.TryAdd(fullPath))
            {
                Task.Run(async () =>
                {
                    // waiting document window

                    bool hasOpenedWindows = FileWindowOptions.Count > 0;
                    // Only the first tracked window is used. Without a tracked window the created
                    // file is only logged.
                    OpenedFileWindowOptions options = hasOpenedWindows ? FileWindowOptions.Values.First() : null;

                    string windowTitle = null;
                    var documentName = Path.GetFileNameWithoutExtension(fullPath);
                    if (options != null)
                    {
                        // Polls the window title 8 times, 250 ms apart (about 2 seconds), until it
                        // contains the new file's name without its extension. The first matching
                        // title is kept.
                        for (int i = 0; i < 8; i++)
                        {
                            Logger.Info(" ############### File created, waiting 2 seconds - {3}, filePath: '{0}', hWnd - {1}, Title - {2}...", fullPath, options.Handle, windowTitle, i + 1);

                            if (string.IsNullOrEmpty(windowTitle))
                            {
                                var title = WinApiProvider.GetWindowText(options.Handle);
                                if (title.Contains(documentName))
                                {
                                    windowTitle = title;
                                }
                            }

                            await Task.Delay(250);
                        }

                        bool hasCreatedFiles = !createdFiles.IsEmpty;
                        bool isFileExists = File.Exists(fullPath);
                        // The final argument asks FSUtil.isFileHidden to treat the path as a
                        // hidden or temporary file. Such files and files already gone are not
                        // treated as a rename.
                        bool isFileHidden = FSUtil.isFileHidden(fullPath, "", true);

                        Logger.Info(" ############### File created, check/start rename, filePath: '{0}', hasCreatedFiles - {1}, hasOpenedWindows - {2}, isFileExists - {3}, isFileHidden - {4}", fullPath, hasCreatedFiles, hasOpenedWindows, isFileExists, isFileHidden);

                        if (hasCreatedFiles && isFileExists && !isFileHidden)
                        {
                            // Hands the captured title to the check. When no title matched, Title
                            // becomes null and DocumentWindowRenamed reads the live title instead.
                            options.Title = windowTitle;
                            var result = await DocumentWindowRenamed(options.Handle, options, fullPath);

                            Logger.Info(" ############### File created, rename result - {3}, filePath: '{0}', hWnd - {1}, Title - {2}", fullPath, options.Handle, windowTitle, result);

                            if (!result)
                            {
                                Logger.Info(" ############### File created, rename failed, waiting 10 sec, filePath: '{0}', hWnd - {1}, Title - {2}...", fullPath, options.Handle, windowTitle);
                                // After a failed check the path stays listed for 10 seconds, so a
                                // later title change can still pair with it. It is then removed so
                                // the same path can be reported again.
                                await Task.Delay(TimeSpan.FromSeconds(10));

                                Logger.Info(" ############### File created, removeing file from createdFiles, filePath: '{0}', hWnd - {1}, Title - {2}", fullPath, options.Handle, windowTitle);
                                createdFiles.Remove(fullPath);
                            }
                        }
                    }
                    else
                    {
                        Logger.Info(" ############### File created, no opened windows, skipping, filePath: '{0}'...", fullPath);
                    }
                });
            }
        }

        /// <summary>
        /// Finished handler of the Close item. It does nothing while further actions are pending on
        /// the item, and stays subscribed until the last one finishes.
        /// </summary>
        [Log]
        [LogMethod]
        private void FileOpenTask_UploadCompleted(FileActivityItem item)
        {
            if (item != null)
            {
                if (item.HasNextAction) { return; }
                item.Finished -= FileOpenTask_UploadCompleted;
            }

            // The opened-file row and the in-progress mark are dropped whether or not the close
            // succeeded.
            _dbContextHelper.DownloadsDb().RemoveOpenedFile(item.StorageItem.FileUrl);
            FilesInProgressUtil.Instance.RemoveFileInProgressFullPath(item.LocalPath);

            var storageItem = item.StorageItem;

            if (item.IsCompleted)
            {
                var downloadsDb = _dbContextHelper.DownloadsDb();

                var syncOptions = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(storageItem.FileUrl, true);
                // FindOneSyncOptionsIsSyncedByUrl with true is expected to return an object, as
                // its result is dereferenced directly. A file that is not kept in sync is deleted
                // right after the session.
                if (syncOptions.IsSynced == false)
                {
                    // Если файл не синхронизируем - удаляем сразу после закрытия
                    var localPath = item.LocalPath;
                    // If the item's local path is empty or the file is gone, the path is rebuilt
                    // from the root and the item's relative path.
                    if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
                    {
                        var rpath = storageItem.RelativePath;
                        localPath = Path.Combine(RootPath, rpath);
                    }

                    _syncCommonService.DeleteFile(localPath);
                }
                else if (syncOptions.IsMatched)
                {
                    // For a synced and matched file, only the flag that marks a check-out made by
                    // opening is cleared.
                    syncOptions.CheckedOutByOpen = false;
                    downloadsDb.UpdateSyncOptions(syncOptions);
                }
            }

            _messenger.Send(new ClearOverlayCacheMessage());

            // #8: send either to update overlay or to refresh storage item
            bool isNeedRefresh = item.IsContainsProcessedAction(FileActivityAction.CheckIn);
            // When the close processed a check-in, the storage item is refreshed from the server.
            // Otherwise only its overlay icon is redrawn.
            if (isNeedRefresh)
            {
                Messenger.Default.Send(
                    new UpdateStorageItemMessage(storageItem)
                    {
                        IsNeedRefresh = isNeedRefresh
                    }
                );
            }
            else
            {
                Messenger.Default.Send(new UpdateOverlayMessage(storageItem));
            }
        }

        /// <summary>
        /// Shell-hook callback for a tracked window. It removes the window and its two hooks. Run's
        /// loop sees the smaller dictionary and ends once it is empty.
        /// </summary>
        [LogMethod]
        private void DocumentWindowDestroyed(IntPtr hWnd)
        {
            if (FileWindowOptions.ContainsKey(hWnd))
            {
                FileWindowOptions.Remove(hWnd);

                ShellHookWindowHandler.RemoveWindowDestroyedHandler(hWnd);
                _winEventHookHandler.RemoveWindowRenamedHandler(hWnd);
            }

            // Runs even for an untracked handle, so the watchdog stops once nothing is tracked.
            if (FileWindowOptions.Count == 0)
            {
                _watchDogTimer.Stop();
            }
        }

        /// <summary>
        /// Adapter for the window-renamed hook. It passes no options and no path, so the check
        /// relies only on the window's live title and the created-files list.
        /// </summary>
        [LogMethod]
        private async void DocumentWindowRenamed(IntPtr hWnd)
        {
            Logger.Info(" ||||||||||||||| Renamed checking (window), _isRenaming: {1}, hWnd: {0}", hWnd, _isRenaming.Value);

            await DocumentWindowRenamed(hWnd, null, null);
        }

        /// <summary>
        /// Decides whether the document was saved under a new name, and retargets the session if
        /// so. It returns true only when ProcessDocumentRename ran. fwFullName is set when a
        /// created file triggered the check and null when a title change did.
        /// </summary>
        [LogMethod]
        protected virtual async Task<bool> DocumentWindowRenamed(IntPtr hWnd, OpenedFileWindowOptions windowOptions, string fwFullName)
        {
            Logger.Info(" ||||||||||||||| Renamed checking, _isRenaming: {2}, hWnd: {0}, windowTitle: {3}, fwFullName: {1}", hWnd, fwFullName, _isRenaming.Value, windowOptions?.Title);

            // Waits in 500 ms steps until it owns the rename gate. The finally below releases it
            // on every return path.
            while (!_isRenaming.SetValue(true))
            {
                await Task.Delay(500);
            }

            try
            {
                Logger.Info(" ||||||||||||||| Renamed checking, hWnd: {0}, fwFullName: {1}", hWnd, fwFullName);

                // A created-file check stops once its path has left createdFiles, either after the
                // 10-second retry window or because a successful rename cleared the list.
                if (!string.IsNullOrEmpty(fwFullName) && !createdFiles.GetFiles().Contains(fwFullName))
                {
                    Logger.Info(" ||||||||||||||| Renamed checking, fwFullName missing from createdFiles, skipping: {0}", fwFullName);
                    return false;
                }

                // Prefers the title captured by FileCreatedMessageHandler, since the window may
                // already be gone or retitled.
                string windowName = string.IsNullOrEmpty(windowOptions?.Title) ? WinApiProvider.GetWindowText(hWnd) : windowOptions.Title;
                bool isWindow = WinApiProvider.IsWindow(hWnd);

                Logger.Info(" ||||||||||||||| Renamed checking, windowName: '{0}', isWindow: {1}", windowName, isWindow);

                // A live, titled window that is not tracked, while other windows are tracked,
                // belongs to some other document and is ignored.
                if (isWindow && !string.IsNullOrEmpty(windowName) && FileWindowOptions.Count() > 0 && !FileWindowOptions.ContainsKey(hWnd))
                {
                    return false;
                }

                OpenedFileWindowOptions options = null;
                try
                {
                    // The indexer throws for an untracked handle, for example a window already
                    // destroyed. The catch then falls back to the caller's options, and with none
                    // it gives up.
                    options = FileWindowOptions[hWnd];

                    Logger.Info(" ||||||||||||||| Renamed checking, options: {0}", options);
                }
                catch
                {
                    options = windowOptions;

                    Logger.Info(" ||||||||||||||| Renamed checking, options: {0}, window already closed...", options);

                    if (options == null)
                    {
                        return false;
                    }
                }

                // DocumentNameRegex comes from CheckWinowForDocumentName. Group 1 holds whatever
                // now stands where the original name stood. Example: the pattern "^(.*?)\ -\
                // Word$" built for "Report.docx - Word" gives "Budget.docx" for the title
                // "Budget.docx - Word".
                var matchResult = Regex.Match(windowName, options.DocumentNameRegex, RegexOptions.IgnoreCase);

                Logger.Info(" ||||||||||||||| Renamed checking, IsMatch: {0}", matchResult.Success);

                string documentFilename = null;
                if (matchResult.Success)
                {
                    documentFilename = matchResult.Groups[1].Value;
                }
                else
                {
                    bool isDetected = false;

                    // #2: retry checking options if not matched
                    if (!string.IsNullOrEmpty(fwFullName))
                    {
                        // The title no longer fits the old pattern. The window is tried again
                        // directly against the new file's name, and is accepted only if the name
                        // appears in the same form (full path, file name or bare title) as before.
                        OpenedFileWindowOptions options2 = null;
                        if (CheckWinowForDocumentName(hWnd, fwFullName, out options2) &&
                            options2.DocumentNameRegexType == options.DocumentNameRegexType)
                        {
                            isDetected = true;
                            documentFilename = Path.GetFileName(fwFullName);
                        }

                        Logger.Info(" ||||||||||||||| Renamed checking, isDetected: {0}, options2: {1}", isDetected, options2);

                        // #6: if not detected, the maybe a new process was started but window not found
                        if (!isDetected)
                        {
                            // Second fallback: among the processes locking the original file, take
                            // the first one whose id is already tracked. Then scan the child
                            // windows of its main window for one titled with the new name.
                            var whoIsLocking = RestartManager.WhoIsLocking(LocalPath);
                            Logger.Debug(" ||||||||||||||| Renamed checking, Processes locking file: {0}", whoIsLocking.Count);

                            var knownProcessIds = FileWindowOptions.Values.ToList()
                                .ConvertAll(fwo => fwo.ProcessId)
                                .FindAll(pId => pId > 0);

                            Logger.Debug(" ||||||||||||||| Renamed checking, knownProcessIds: {0}", string.Join(",", knownProcessIds.ConvertAll(pId => pId.ToString())));

                            var knownProcess = whoIsLocking.Find(p => knownProcessIds.Contains(p.Id));

                            Logger.Debug(" ||||||||||||||| Renamed checking, knownProcess: {0}, mainWindowHandle", knownProcess?.Id ?? 0, knownProcess?.MainWindowHandle);

                            var processWindows = knownProcess != null ? WinApiProvider.EnumChildWindows(knownProcess.MainWindowHandle) : new List<IntPtr>();

                            options2 = null;
                            foreach (var pwnd in processWindows)
                            {
                                var pwndText = WinApiProvider.GetWindowText(pwnd);
                                Logger.Debug(" ||||||||||||||| Renamed checking, checking window: {0}, Title: {1}", pwnd, pwndText);

                                if (CheckWinowForDocumentName(pwnd, fwFullName, out options2) &&
                                    options2.DocumentNameRegexType == options.DocumentNameRegexType)
                                {
                                    isDetected = true;
                                    documentFilename = Path.GetFileName(fwFullName);

                                    // An adopted child window is tracked from now on, under the id
                                    // of the process that owns it.
                                    options2.ProcessId = knownProcess.Id;

                                    FileWindowOptions.Add(pwnd, options2);
                                    break;
                                }
                            }

                            Logger.Info(" ||||||||||||||| Renamed checking, isDetected: {0}, options3: {1}", isDetected, options2);
                        }
                    }

                    if (!isDetected)
                    {
                        return false;
                    }
                }

                // 1. Получаем имя нового файла (переименованного)
                if (string.IsNullOrEmpty(documentFilename))
                {
                    // An empty capture, such as a title made only of the old prefix and suffix, is
                    // not a rename.
                    return false;
                }

                // A leading asterisk in the captured name is dropped before the name is compared.
                if (documentFilename.StartsWith("*"))
                {
                    documentFilename = documentFilename.Substring(1);
                }

                // A title holding a full path is reduced to its file name, so the lookup below
                // works on names only.
                if (options.DocumentNameRegexType == DocumentNameRegexType.DocumentFullpath)
                {
                    documentFilename = Path.GetFileName(documentFilename);
                }

                // добавляем расширение старого файла, если при переименовании удалили его
                var newExtn = Path.GetExtension(documentFilename);
                // When the captured name's extension differs from the current file's, the current
                // extension is appended. Case is ignored. Example: "Budget" with LocalPath
                // "a.docx" becomes "Budget.docx", and "Budget.DOCX" stays as is.
                var localExtn = Path.GetExtension(LocalPath);

                if (!(newExtn.Equals(localExtn, StringComparison.InvariantCultureIgnoreCase)))
                {
                    documentFilename += localExtn;
                }

                Logger.Info(" ||||||||||||||| Renamed checking, documentFilename: '{0}', fwFullName: '{1}'", documentFilename, fwFullName);

                // For a created-file check, the name from the window must equal that file's name
                // exactly, with case counted.
                if (!string.IsNullOrEmpty(fwFullName) &&
                    Path.GetFileName(fwFullName) != documentFilename)
                {
                    return false;
                }

                // 2. Получаем полный путь нового файла
                // NOTE: не ориентируемся на окно о открытии, т.к. новое имя может быть только в заголовке окна (факт переименования)
                // gets created filename
                string fullPath = null;
                // Gives the matching FileCreatedMessage up to four tries, 500 ms apart (about 2
                // seconds), to reach createdFiles.
                for (int i = 0; i < 4; i++)
                {
                    fullPath = createdFiles.GetFileByFilename(documentFilename);
                    if (!string.IsNullOrEmpty(fullPath))
                    {
                        break;
                    }

                    await Task.Delay(500);
                }

                Logger.Info(" ||||||||||||||| Renamed checking, createdFiles.fullPath: '{0}', LocalPath: '{1}'", fullPath, LocalPath);

                bool result = false;
                if (!string.IsNullOrEmpty(fullPath))
                {
                    // NOTE: implement #9
                    if (fullPath.Equals(LocalPath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The same path as the current document means the window title changed
                        // without a new file.
                        return false;
                    }

                    // A file already tracked as opened by another session is left alone.
                    if (_openedFilesHandler.IsExistsOpenedFile(fullPath))
                    {
                        return false;
                    }

                    // The new path is cut to a path relative to the root, and the storage it
                    // belongs to is looked up. With no storage the result stays false.
                    var relPath = fullPath.Substring(RootPath.Length);

                    var storateSet = Configuration.Instance.GetSiteByRelativePath(relPath);
                    if (storateSet != null)
                    {
                        result = ProcessDocumentRename(documentFilename, fullPath, relPath, storateSet);
                    }
                }

                return result;
            }
            finally
            {
                _isRenaming.Value = false;
            }
        }

        /// <summary>
        /// Switches the session to the renamed file. The old document's Close item is queued while
        /// StorageItem and LocalPath still describe it. Only then are those fields, the parameters
        /// and the watcher moved to the new file.
        /// </summary>
        protected bool ProcessDocumentRename(string documentFilename, string fullPath, string relPath, StorageSettings storateSet)
        {
            Logger.Info(" ||||||||||||||| Document renamed detected !!!!!");

            var downloadsDb = _dbContextHelper.DownloadsDb();

            // The old file stops being watched and marked, and its opened-file row is removed
            // before the new path is registered.
            RemoveFileWatcher();
            FilesInProgressUtil.Instance.RemoveFileInProgressFullPath(LocalPath);

            _dbContextHelper.DownloadsDb().RemoveOpenedFile(StorageItem.FileUrl);

            // #3: добавляем в ЭФИ новый путь, чтобы перехватить последующие события
            FilesInProgressUtil.Instance.AddFileInProgressFullPath(fullPath);

            // формируем URL для переименованного файла
            string fileUrl = storateSet.GetServerPath(relPath, false);
            // Size and write time of the new row come from the file on disk, and its check-out
            // flag is false.
            var fileInfo = new FileInfo(fullPath);

            var fileOptions = FileWindowOptions.Count > 0 ? FileWindowOptions.Values.ToList()[0] : null;

            _dbContextHelper.DownloadsDb().AddOpenedFile(new OpenedFile
            {
                FileUrl = fileUrl,
                RelPath = relPath,
                StorageId = storateSet.Id,
                Window = fileOptions?.Handle.ToInt32() ?? 0,
                WasCheckedOut = false, // #8 upd
                LastModified = fileInfo.LastWriteTimeUtc,
                Size = fileInfo.Length,
                ProcessId = fileOptions?.ProcessId ?? 0,
                IsFileLocked = fileOptions?.IsFileLocked ?? false,
            });

            // Queued with the old StorageItem, LocalPath and flags. isFileSavedAs is still at its
            // earlier value here, since it is set only further down.
            CreateSaveTask(false);

            // The new item is built from the local file. Its parent folder is resolved from the
            // storage root by its URL.
            StorageItem = new FileItem(Path.GetFileName(documentFilename))
            {
                FileUrl = fileUrl,
                Modified = fileInfo.LastWriteTime,
                Created = fileInfo.CreationTime,
                Size = fileInfo.Length
            };
            var rootItem = new RootItem(storateSet);
            StorageItem.Parent = FolderItem.FindParentFolder(StorageItem, rootItem, true, false);

            LocalPath = fullPath;

            // Marks the new file as modified, so the Close item built at the end of the session
            // uploads it.
            isFileWasChanged = true;

            // Only IsFileTypeForCheckOut survives from the old parameters. The others, including
            // AssociatedAppName, take their defaults, and WasCheckedOut stays false.
            Parameters = new OpenFileParameters
            {
                IsFileOpened = true,
                IsFileReopen = false, // Don't know why, but with 'true' value - BUG in PowerPoint 2003 with checkout option
                IsFileTypeForCheckOut = Parameters.IsFileTypeForCheckOut,
                WasCheckedOut = false
            };

            // When the new URL is already cached, the server dates (Unix timestamps converted to
            // local time) and size are copied onto the item.
            var cachedFile = downloadsDb.FindOneFileByUrl(fileUrl);
            if (cachedFile != null)
            {
                StorageItem.ServerCreated = cachedFile.ServerCreationTime.DateTimeFromUnixTimestamp().ToLocalTime();
                StorageItem.ServerModified = cachedFile.ServerLMT.DateTimeFromUnixTimestamp().ToLocalTime();
                StorageItem.ServerSize = cachedFile.ServerSize;
            }

            // Clearing the list makes any pending created-file checks stop at their membership
            // test.
            createdFiles.Clear();

            // если переименовали - объект сразу может стать не synced!
            // and sync-options
            bool isSynced = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(fileUrl, true).IsSynced;

            // A renamed file may now sit outside the synced set, so its sync state is read again
            // and stored for the new URL.
            StorageItem.IsSynced = isSynced;

            downloadsDb.AddSyncOptions(new SyncOptions
            {
                FileUrl = fileUrl,
                IsFolder = false,
                IsJustAddedToSync = false,
                IsSynced = isSynced
            });

            CreateFileWatcher();

            // Later Close items for this session now report IsSavedAs.
            isFileSavedAs = true;
            bool result = true;

            // If no window is tracked any more, Run's loop may already have ended, so the session
            // is finished here.
            if (FileWindowOptions.Count == 0)
            {
                FinishTask(LocalPath);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Watches the current LocalPath for name, size and write changes. Errors are only logged,
        /// so the session goes on without file events.
        /// </summary>
        [Log]
        private void CreateFileWatcher()
        {
            Logger.Info("LocalPath - {0}", LocalPath);
            try
            {
                fileWatcher = new FileSystemWatcher();
                // A 64 KB buffer makes it less likely that bursts of events overflow the watcher.
                fileWatcher.InternalBufferSize = 65536;
                fileWatcher.Path = Path.GetDirectoryName(LocalPath);
                fileWatcher.Filter = Path.GetFileName(LocalPath);
                fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite;
                fileWatcher.Renamed += file_Renamed;
                fileWatcher.Created += file_Handler;
                fileWatcher.Changed += file_Handler;
                fileWatcher.Deleted += file_Handler;
                fileWatcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Path - {0}", LocalPath);
            }
        }

        [Log]
        private void RemoveFileWatcher()
        {
            Logger.Info("LocalPath - {0}", LocalPath);
            try
            {
                // The field is cleared and the handlers detached before Dispose, so no further
                // events reach CommonHandler for the old path.
                if (fileWatcher != null)
                {
                    var tmp = fileWatcher;
                    fileWatcher.NotifyFilter = 0;
                    fileWatcher.Renamed -= file_Renamed;
                    fileWatcher.Created -= file_Handler;
                    fileWatcher.Changed -= file_Handler;
                    fileWatcher.Deleted -= file_Handler;
                    fileWatcher = null;
                    tmp.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Path - {0}", LocalPath);
            }
        }

        /// <summary>
        /// Wraps created, changed and deleted events as RenamedEventArgs with an empty old name, so
        /// CommonHandler handles one event type.
        /// </summary>
        private void file_Handler(object sender, FileSystemEventArgs e)
        {
            CommonHandler(new RenamedEventArgs(e.ChangeType,
                Path.GetDirectoryName(e.FullPath),
                e.Name,
                ""));
        }

        private void file_Renamed(object sender, RenamedEventArgs e)
        {
            CommonHandler(e);
        }

        /// <summary>
        /// Runs on watcher threads. Any event for a file that is not hidden marks the document
        /// modified and queues the event for the timer batch.
        /// </summary>
        private void CommonHandler(RenamedEventArgs e)
        {
            try
            {
                string fullPath = e.FullPath;
                string oldPath = e.OldFullPath;

                lock (oLockCommonHandler)
                {
                    fullPath.ToLower();
                    // With the final argument false, FSUtil.isFileHidden also takes the old path
                    // into account, and hidden files change nothing.
                    bool isFileHidden = FSUtil.isFileHidden(fullPath, oldPath, false);
                    if (!(isFileHidden))
                    {
                        isFileWasChanged = true;
                        lock (oLockNFQ)
                        {
                            notFilteredQueue.Add(e);
                            filteringTimer.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// AggregatorFiltering
        /// </summary>
        [LogMethod]
        private void FilteringTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Timer callback on a pool thread. It takes the collected batch under the common lock,
            // so events arriving later start a new batch.
            Logger.SetCurrentThreadName($"{GetType().Name}_Timer");
            var filteredStack = new List<RenamedEventArgs>();
            lock (oLockCommonHandler)
            {
                filteredStack.AddRange(notFilteredQueue);
                notFilteredQueue.Clear();
            }

            // Удаляем временные файлы из обработки (word, excel)
            for (int i = 0; i < filteredStack.Count;)
            {
                RenamedEventArgs ei = filteredStack[i];
                try
                {
                    // The old path counts only for rename events. Entries that are hidden, such as
                    // application temporary files, are removed in place. The index moves on only
                    // when nothing was removed or an error occurred.
                    bool isHidden = FSUtil.isFileHidden(ei.FullPath, ei.ChangeType == WatcherChangeTypes.Renamed ? ei.OldFullPath : "", true);
                    Logger.Debug(" ------------------- ChangeItem: {0}, isHidden - {1}, Name - {2}, OldName - {3}, FullPath - {4}, OldFullPath - {5}",
                        ei.ChangeType.ToString(), isHidden, ei.Name, ei.OldName, ei.FullPath, ei.OldFullPath);
                    if (isHidden)
                    {
                        filteredStack.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    ++i;
                }
            }

            // Only whether any non-hidden entry remained is used. The batch itself is discarded.
            bool needProcess = filteredStack.Count > 0;
            filteredStack.Clear();

            if (needProcess && LocalPath.StartsWith(RootPath))
            {
                _ = File.Exists(LocalPath);
            }
        }

        /// <summary>
        /// Queues a Close activity for the current document. It may run offline, and carries the
        /// modified, saved-as and check-out state plus the first tracked window handle, or zero
        /// when none is tracked.
        /// </summary>
        [Log]
        [LogMethod]
        private void CreateSaveTask(bool isFromRename = false)
        {
            var item = new FileActivityItem(StorageItem)
            {
                Action = FileActivityAction.Close,
                IsCanStartOffline = true,
                LocalPath = LocalPath,
                Parameters = new CloseFileParameters
                {
                    AssociatedAppName = Parameters.AssociatedAppName,
                    IsFileTypeForCheckOut = Parameters.IsFileTypeForCheckOut,
                    IsModified = isFileWasChanged,
                    IsSavedAs = isFileSavedAs,
                    WasCheckedOut = Parameters.WasCheckedOut,
                    WindowHandle = FileWindowOptions.Count > 0 ? FileWindowOptions.First().Key : IntPtr.Zero
                }
            };

            if (!Parameters.IsOpenLocalFile) // #9: if used task after open local file, the don't catch close event...
            {
                // The Finished handler removes the opened-file row and updates overlays once the
                // close and its follow-up actions are done.
                item.Finished += FileOpenTask_UploadCompleted;
            }

            _fileActivityHandler.AddToQueue(item);
        }

        #region Work with processes

        /// <summary>
        /// Returns the first running process whose start-info file name or main module path equals
        /// the given executable, ignoring case. The &amp;&amp; conditions bind tighter than ||,
        /// giving two separate tests.
        /// </summary>
        private Process FindProcessByExecutable(string executablePath)
        {
            Logger.Info("executablePath - {0}", executablePath);

            Process result = null;
            var errorsHandlingList = new List<string>();

            try
            {
                var processes = Process.GetProcesses();
                foreach (var process in processes)
                {
                    try
                    {
                        // HasExited and MainModule can throw for processes this one cannot
                        // inspect. Such errors are collected and logged as one warning, and only
                        // when no process matched.
                        if (!process.HasExited)
                        {
                            if (
                                process.StartInfo != null && !string.IsNullOrEmpty(process.StartInfo.FileName) &&
                                process.StartInfo.FileName.Equals(executablePath, StringComparison.InvariantCultureIgnoreCase) ||
                                process.MainModule != null && !string.IsNullOrEmpty(process.MainModule.FileName) &&
                                process.MainModule.FileName.Equals(executablePath, StringComparison.InvariantCultureIgnoreCase)
                            )
                            {
                                result = process;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            errorsHandlingList.Add(string.Format("Process - {0}, Error - {1}: {2}", process, ex.GetType().Name, ex.Message));
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
            }
            if (result == null && errorsHandlingList.Count > 0)
            {
                Logger.Warn(string.Join("; ", errorsHandlingList));
            }
            return result;
        }

        /// <summary>
        /// Opens the document with its associated application and waits for a window whose title
        /// names it. It falls back to a running process of the same executable, or to the bare
        /// process, and hooks destroyed and renamed events on any real window found.
        /// </summary>
        protected virtual async Task RunAssociateAppAndCatchWindow()
        {
            // Shared by the two local callbacks below: windows already recognised as the document,
            // and other windows kept for later re-checks.
            var data = new
            {
                createdWindows = new Dictionary<IntPtr, OpenedFileWindowOptions>(),
                otherWindows = new Dictionary<IntPtr, CreatedWindowInfo>(),
            };
            void windowCreatedAction(IntPtr hWnd)
            {
                Logger.Debug(" +++++ Window created - {0}", hWnd);

                // #7: check only by name
                if (!data.createdWindows.ContainsKey(hWnd) && CheckWinowForDocumentName(hWnd, LocalPath, out OpenedFileWindowOptions options))
                {
                    // A new window whose title already names the document is recognised at once.
                    // Others are kept, since their titles may be set after creation.
                    data.createdWindows.Add(hWnd, options);
                    return;
                }
                if (!data.otherWindows.ContainsKey(hWnd))
                {
                    data.otherWindows.Add(hWnd, new CreatedWindowInfo()
                    {
                        Handle = hWnd,
                        IsClosed = false
                    });
                }
            }
            void windowDestroyedAction(IntPtr hWnd)
            {
                // Destroyed windows are only marked closed here. Entries are not removed during
                // the search.
                Logger.Debug(" ----- Window destroyed - {0}", hWnd);

                if (data.createdWindows.ContainsKey(hWnd))
                {
                    data.createdWindows[hWnd].IsClosed = true;
                }
                if (data.otherWindows.ContainsKey(hWnd))
                {
                    data.otherWindows[hWnd].IsClosed = true;
                }
            }

            Logger.Debug("Start");

            Process appProcess = null;
            int processId = 0;
            string associatedExe = default;

            try
            {
                // Without a shell hook handler nothing is started, and AppProcess ends up null.
                if (ShellHookWindowHandler != null)
                {
                    ShellHookWindowHandler.WindowCreated += windowCreatedAction;
                    ShellHookWindowHandler.WindowDestroyed += windowDestroyedAction;

                    try
                    {
                        try
                        {
                            Logger.Debug("++ Starting process for - {0}", LocalPath);
                            // Paths longer than 240 characters are started with the
                            // extended-length prefix. LocalPath itself keeps its plain form, which
                            // the relative path, the in-progress mark and the titles use.
                            var startPath = LocalPath;
                            // Paths longer than 240 characters get the "\\?\" prefix.
                            if (LocalPath.Length > 240)
                            {
                                startPath = @"\\?\" + LocalPath; // Use long paths 
                            }
                            // Opening a document path goes through its shell association. The call
                            // can return no process, for instance when an existing instance takes
                            // the file, so the id and executable then stay at 0 and null.
                            appProcess = Process.Start(startPath);
                            processId = appProcess?.Id ?? 0;
                            associatedExe = appProcess?.MainModule?.FileName;
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn(ex);
                        }

                        Logger.Debug(" ++ Started process - {0} ({2}), for - {1}", processId, LocalPath, associatedExe);
                        Logger.Debug(" ++ Parameters.IsFileTypeForCheckOut - {0}", Parameters.IsFileTypeForCheckOut);

                        // Find any windows
                        DateTime startTime = DateTime.Now;
                        // First phase: every 500 ms, for up to about 10 seconds, re-check the
                        // unmatched windows against the document name. At most one window is
                        // promoted per pass, and the first match ends the wait. Example: a title
                        // set after 1.5 s is found on the third pass.
                        while (true)
                        {
                            Logger.Debug(" +++ Looking for created windows: count - {0}", data.createdWindows.Count);
                            await Task.Delay(500);

                            if (data.createdWindows.Count > 0)
                            {
                                break;
                            }
                            if (data.otherWindows.Count > 0)
                            {
                                foreach (var wnd in data.otherWindows.Values)
                                {
                                    // #2: retry checking options if not matched
                                    if (CheckWinowForDocumentName(wnd.Handle, LocalPath, out OpenedFileWindowOptions options))
                                    {
                                        data.createdWindows.Add(wnd.Handle, options);
                                        data.otherWindows.Remove(wnd.Handle);
                                        break;
                                    }
                                }
                            }
                            if (data.createdWindows.Count > 0)
                            {
                                break;
                            }

                            var waitSeconds = (DateTime.Now - startTime).TotalSeconds;
                            if (waitSeconds >= 10)
                            {
                                // After 10 sec check
                                break;
                            }
                        }

                        Logger.Debug(" ++ Found windows: {0}, for {1} sec", data.createdWindows.Count, (DateTime.Now - startTime).TotalSeconds);

                        // Nothing was found. If the started process has already exited, a running
                        // process of the same executable is looked up by path.
                        if (data.createdWindows.Count == 0)
                        {
                            Logger.Debug(" ++ appProcess: {0}, HasExited - {1}", appProcess?.SafeProcessName() ?? "<NULL>", appProcess?.HasExited.ToString() ?? "<NULL>");
                            if (appProcess != null && appProcess.HasExited)
                            {
                                appProcess = null;
                                processId = 0;

                                var exeName = associatedExe;
                                if (string.IsNullOrEmpty(exeName))
                                {
                                    // When the main module could not be read, the executable comes
                                    // from the file association.
                                    exeName = WinApiProvider.FindExecutable(LocalPath, string.Empty);
                                    associatedExe = exeName;
                                }

                                Logger.Debug(" ++ associatedExe - {0}", exeName);
                                if (!string.IsNullOrEmpty(exeName))
                                {
                                    var processByExe = FindProcessByExecutable(exeName);

                                    Logger.Debug(" ++ found appProcess: {0} ({1})", processByExe?.SafeProcessName() ?? "<NULL>", processByExe?.Id ?? -1);

                                    if (processByExe == null)
                                    {
                                        // No such process: the method returns here. The finally
                                        // below still unhooks, but AppProcess is not assigned.
                                        return;
                                    }

                                    try
                                    {
                                        appProcess = processByExe;
                                        processId = appProcess?.Id ?? 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Warn(ex);
                                    }
                                }
                            }

                            // Second phase: while a process is known and alive, wait up to about
                            // 20 more seconds for a matching window.
                            if (data.createdWindows.Count == 0 && appProcess != null && appProcess.HasExited == false)
                            {
                                // Look for any opened windows for processes:

                                startTime = DateTime.Now;
                                while (true)
                                {
                                    Logger.Debug(" ++++ Looking for created windows: count - {0}", data.createdWindows.Count);
                                    await Task.Delay(500);

                                    if (data.createdWindows.Count > 0 || appProcess.HasExited)
                                    {
                                        break;
                                    }

                                    var waitSeconds = (DateTime.Now - startTime).TotalSeconds;
                                    if (waitSeconds >= 20)
                                    {
                                        // After 20 sec check
                                        break;
                                    }
                                }

                                Logger.Debug(" +++ Found windows: {0}, for {1} sec", data.createdWindows.Count, (DateTime.Now - startTime).TotalSeconds);
                                Logger.Debug(" +++ appProcess: {0}, HasExited - {1}", appProcess?.SafeProcessName() ?? "<NULL>", appProcess?.HasExited.ToString() ?? "<NULL>");
                            }
                        }

                        if (data.createdWindows.Count > 0)
                        {
                            uint rawProcessId = 0;
                            foreach (var pair in data.createdWindows)
                            {
                                // Each found window is stored with the id of the process that owns
                                // it. The same variable is refilled for every window.
                                WinApiProvider.GetWindowThreadProcessId(pair.Key, ref rawProcessId);
                                pair.Value.ProcessId = (int)rawProcessId;

                                FileWindowOptions.Add(pair.Key, pair.Value);
                            }
                            // If the process first chosen has exited, the owner of the first
                            // tracked window becomes AppProcess.
                            if (appProcess?.HasExited ?? false) // Если процесс закончился, то переключаемся на процесс, который отображается в FoundedWindows[0]
                            {
                                appProcess = ProcessUtil.FindProcessById(FileWindowOptions.Values.ToList()[0].ProcessId);
                                processId = appProcess?.Id ?? 0;
                            }
                        }
                        else if (appProcess != null && !appProcess.HasExited)
                        {
                            // A live process without a recognised window is tracked under a zero
                            // handle. Run's loop then ends the session when that process exits.
                            FileWindowOptions.Add(IntPtr.Zero, new OpenedFileWindowOptions()
                            {
                                Handle = IntPtr.Zero,
                                DocumentNameRegexType = DocumentNameRegexType.Unknown,
                                ProcessId = appProcess.Id
                            });
                        }

                        if (FileWindowOptions.Count > 0)
                        {
                            // Restart Manager lists the processes holding the file. A tracked
                            // entry is marked locked when its process is among them.
                            var whoIsLocking = RestartManager.WhoIsLocking(LocalPath);
                            Logger.Debug(" ++ Processes locking file: {0}", whoIsLocking.Count);

                            var processIds = whoIsLocking.ConvertAll(p => p.Id);
                            FileWindowOptions.Values.ToList().ForEach(ops => ops.IsFileLocked = processIds.Contains(ops.ProcessId));
                        }
                    }
                    finally
                    {
                        // The creation and destruction tracking used only for this search is
                        // removed, even after an exception or an early return.
                        ShellHookWindowHandler.WindowCreated -= windowCreatedAction;
                        ShellHookWindowHandler.WindowDestroyed -= windowDestroyedAction;

                        // now we can subscribe for window destroyed
                        if (FileWindowOptions.Count > 0)
                        {
                            Logger.Debug(" ++ Found windows: {0}", FileWindowOptions.Count);
                            var fileName = Path.GetFileNameWithoutExtension(LocalPath);

                            foreach (var pair in FileWindowOptions)
                            {
                                var hWnd = pair.Key;

                                var hWndTitle = WinApiProvider.GetWindowText(hWnd);
                                Logger.Debug(" +++ Handle: {0}, Title: {1} ({2})", hWnd, hWndTitle, pair.Value.Title);

                                // Only real handles get destroyed and renamed hooks. The zero
                                // placeholder is watched by Run's polling loop.
                                if (hWnd != IntPtr.Zero)
                                {
                                    AddWindowDestroyedHandler(hWnd);
                                    _winEventHookHandler.AddWindowRenamedHandler(hWnd, DocumentWindowRenamed);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // Reached only when the code above does not return early.
            AppProcess = appProcess;
        }

        protected void AddWindowDestroyedHandler(IntPtr hWnd)
        {
            ShellHookWindowHandler.AddWindowDestroyedHandler(hWnd, DocumentWindowDestroyed);
        }

        // separate to test processes windows detection...
        private void ProcessDetectedWindow(Process appProcess, bool hasWindowsCreated)
        {
            // Reached after both launch and reopen detection. With windows found, it fills
            // AssociatedAppName from the association's application name, then the document type
            // name, then the process name. Without windows, it logs the failure.
            Logger.Debug(" ++ Found windows: {0}, hasWindowsCreated - {1}", FileWindowOptions.Count, hasWindowsCreated);

            if (hasWindowsCreated)
            {
                if (string.IsNullOrEmpty(Parameters.AssociatedAppName))
                {
                    Parameters.AssociatedAppName = WinApiProvider.GetAssocAppName(Path.GetExtension(LocalPath));
                }
                if (string.IsNullOrEmpty(Parameters.AssociatedAppName))
                {
                    Parameters.AssociatedAppName = WinApiProvider.GetAssocDocName(Path.GetExtension(LocalPath));
                }

                if (string.IsNullOrEmpty(Parameters.AssociatedAppName) && appProcess != null)
                {
                    Parameters.AssociatedAppName = appProcess.SafeProcessName();
                }
            }     
            else
            {
                Logger.Error(" !!!!! Cannot find process and window !!!!! AssociatedApp - {0}, Handles - {1}, Document: {2}", appProcess?.SafeProcessName(), string.Join(";", FileWindowOptions.Keys), LocalPath);

                // #1: if WasCheckedOut, the return file as revert back
                if (Parameters != null && Parameters.WasCheckedOut)
                {
                    // A checked-out file whose window cannot be found loses its check-out flag,
                    // and the exception is shown by Run's catch. An unchecked file simply leaves
                    // FileWindowOptions empty, so Run's loop ends at once.
                    Parameters.WasCheckedOut = false;

                    throw new Exception("Can not identify process or window for opened file, please take care to Check In file manually after finish editing!");
                }
            }
        }

        /// <summary>
        /// Reports whether the window title names the document, trying the full path, then the file
        /// name, then the name without extension, ignoring case. options is set in every case.
        /// Title and a capturing pattern are filled only on a match. The full-path test uses the
        /// task's LocalPath, the other two the localPath argument.
        /// </summary>
        private bool CheckWinowForDocumentName(IntPtr hWnd, string localPath,
            out OpenedFileWindowOptions options)
        {
            options = new OpenedFileWindowOptions()
            {
                Handle = hWnd,
                DocumentNameRegexType = DocumentNameRegexType.Unknown,
                // Default
                DocumentNameRegex = ".*",
            };

            var currentFilename = Path.GetFileName(localPath);
            var currentDocumentTitle = Path.GetFileNameWithoutExtension(localPath);

            Logger.Debug(" ++ documentFileName - {0}, documentName - {1}", currentFilename, currentDocumentTitle);

            var windowTitle = WinApiProvider.GetWindowText(hWnd);

            Logger.Debug(" +++ Handle: {0}, Title: {1}", hWnd, windowTitle);

            // Processing search...
            var idx = windowTitle.IndexOf(LocalPath, StringComparison.InvariantCultureIgnoreCase);
            // idx and tailLength mark where the matched name sits in the title, and the text
            // around it becomes the fixed parts of the pattern.
            var tailLength = 0;
            var prefixString = "";
            var suffixString = "";
            if (idx != -1)
            {
                options.DocumentNameRegexType = DocumentNameRegexType.DocumentFullpath;
                tailLength = LocalPath.Length;
            }
            else
            {
                idx = windowTitle.IndexOf(currentFilename, StringComparison.InvariantCultureIgnoreCase);
                if (idx != -1)
                {
                    options.DocumentNameRegexType = DocumentNameRegexType.DocumentFilename;
                    tailLength = currentFilename.Length;
                }
                else
                {
                    idx = windowTitle.IndexOf(currentDocumentTitle, StringComparison.InvariantCultureIgnoreCase);
                    if (idx != -1)
                    {
                        options.DocumentNameRegexType = DocumentNameRegexType.DocumentTitle;
                        tailLength = currentDocumentTitle.Length;
                    }
                }
            }

            if (options.DocumentNameRegexType != DocumentNameRegexType.Unknown)
            {
                // Title text before and after the name is escaped literally, and a lazy group
                // captures what lies between. Example: "Report.docx - Word" for Report.docx gives
                // "^(.*?)\ -\ Word$".
                prefixString = Regex.Escape(windowTitle.Substring(0, idx));
                suffixString = Regex.Escape(windowTitle.Substring(idx + tailLength));

                options.DocumentNameRegex = "^" + prefixString + "(.*?)" + suffixString + "$";

                // Replace compatibility string...
                if (options.DocumentNameRegex.IndexOf(" \\[Compatibility Mode\\]", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    // Known compatibility-mode markers in the pattern are made optional, so a
                    // title that gains or loses such a marker still matches.
                    options.DocumentNameRegex = options.DocumentNameRegex.Replace(" \\[Compatibility Mode\\]", @"(\s\[Compatibility Mode\])?");
                }
                else if (options.DocumentNameRegex.IndexOf("\\[Compatibility Mode\\] ", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    options.DocumentNameRegex = options.DocumentNameRegex.Replace("\\[Compatibility Mode\\] ", @"(\[Compatibility Mode\]\s)?");
                }
                // PowerPoint:
                else if (options.DocumentNameRegex.IndexOf(@"\ \ -\ \ Compatibility\ Mode", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    options.DocumentNameRegex = options.DocumentNameRegex.Replace(@"\ \ -\ \ Compatibility\ Mode", @"(\ \ -\ \ Compatibility\ Mode)?");
                }

                options.Title = windowTitle;
            }

            // Unknown means no part of the document's name was found in the title.
            return options.DocumentNameRegexType != DocumentNameRegexType.Unknown;
        }

        /// <summary>
        /// Reopen path. It first tries the window handle stored in the database row, which must
        /// still exist and still name the document. It then searches windows of the processes
        /// locking the file, hooks what it finds, and passes the result to ProcessDetectedWindow.
        /// </summary>
        protected virtual void DetectOpenedWindow(OpenedFile openedFile)
        {
            Process appProcess = null;

            bool hasWindowsCreated = false;

            try
            {
                if (openedFile != null)
                {
                    // Detect by openedFile
                    var hWnd = new IntPtr(openedFile.Window);
                    // A stored handle of 0, or one that is no longer a window, is skipped.
                    if (openedFile.Window != 0 && WinApiProvider.IsWindow(hWnd))
                    {
                        Logger.Debug(" ++ Detected Window: {0} ({1})", hWnd, WinApiProvider.GetWindowText(hWnd));
                        if (CheckWinowForDocumentName(hWnd, LocalPath, out OpenedFileWindowOptions options))
                        {
                            Logger.Debug(" +++ Found window: {0}", hWnd);
                            FileWindowOptions.Add(hWnd, options);
                        }
                    }

                    if (FileWindowOptions.Count == 0)
                    {
                        // Process locking files
                        // NOTE: System Restart Manager
                        var whoIsLocking = RestartManager.WhoIsLocking(LocalPath);
                        // Every window of every thread of each locking process is checked. All
                        // matches are added, marked locked and tied to that process, and the last
                        // matching process becomes appProcess.
                        Logger.Debug(" ++ Processes locking file: {0}", whoIsLocking.Count);

                        foreach (var process in whoIsLocking)
                        {
                            try
                            {
                                Logger.Debug(" +++ Checking Process: {0} ({1})", process.Id, process.SafeProcessName());
                                Logger.Debug(" +++ Processing threads: {0}", process.Threads.Count);

                                foreach (ProcessThread processThread in process.Threads)
                                {
                                    try
                                    {
                                        Logger.Debug(" ++++ Checking thread: {0}", processThread.Id);

                                        var threadWindows = WinApiProvider.EnumThreadWindows((uint)processThread.Id);
                                        Logger.Debug(" ++++ Thread windows: {0}", threadWindows.Count);

                                        foreach (IntPtr pwnd in threadWindows)
                                        {
                                            if (CheckWinowForDocumentName(pwnd, LocalPath, out OpenedFileWindowOptions options))
                                            {
                                                Logger.Debug(" +++++ Found window: {0}", pwnd);
                                                FileWindowOptions.Add(pwnd, options);

                                                appProcess = process;
                                                options.ProcessId = appProcess.Id;
                                                options.IsFileLocked = true;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Access failures for a thread or a process are logged as
                                        // warnings, and the search continues with the next one.
                                        Logger.Warn(" ++++ Error processing thread: {0}", ex, processThread.Id);
                                    }
                                }
                            }
                            catch (Exception ex)//No access to process. Skipping it.
                            {
                                Logger.Warn(" +++ Error processing threads for process: {0} ({1})", ex, process.Id, process.SafeProcessName());
                            }
                        }
                    }

                    hasWindowsCreated = FileWindowOptions.Count > 0;
                    if (hasWindowsCreated)
                    {
                        Logger.Debug(" ++ Detected windows: {0}", FileWindowOptions.Count);

                        var fileName = Path.GetFileNameWithoutExtension(LocalPath);

                        foreach (var pair in FileWindowOptions)
                        {
                            var windowHandle = pair.Key;

                            var hWndTitle = WinApiProvider.GetWindowText(windowHandle);

                            Logger.Debug(" +++ Handle: {0}, Title: {1}", windowHandle, hWndTitle);

                            // As after a launch, only real handles get destroyed and renamed
                            // hooks.
                            if (windowHandle != IntPtr.Zero)
                            {
                                AddWindowDestroyedHandler(windowHandle);
                                _winEventHookHandler.AddWindowRenamedHandler(windowHandle, DocumentWindowRenamed);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            ProcessDetectedWindow(appProcess, hasWindowsCreated);
        }

        /// <summary>
        /// Only COM exceptions whose code is listed in errorsForShowUser reach the user. The view
        /// for StorageItem is taken from the DispatchToView callback and shows the exception
        /// message.
        /// </summary>
        protected void ShowCOMException(Exception ex)
        {
            if (ex is COMException comException && errorsForShowUser.Contains(comException.ErrorCode))
            {
                IView view = null;
                _app.DispatchToView(
                    true,
                    StorageItem,
                    (v) =>
                    {
                        view = v;
                    }
                );
                view.ShowMessageBox(ex.Message);
            }
        }

        public override string ToString()
        {
            return string.Format("Parameters: {0}, LocalPath: {1}, StorageItem: {2}", Parameters, LocalPath, StorageItem);
        }

        /// <summary>
        /// This class always reports false. Subclasses may override it.
        /// </summary>
        public virtual bool CheckApplicationInstalled() => false;

        #endregion
    }
}
