/*
 * Takes local copies out of sync. For each selected storage item it deletes the file or folder
 * under the local root and writes a not-synced SyncOptions entry. It then clears that path's rows
 * from the downloads database, along with folder settings and child rows for folders. The file
 * activity handler is paused for the whole run and resumed in a finally block, even on error or
 * cancellation. Once the loop ends, changes are saved, in-progress markers are released, and UI
 * overlay updates and messages are posted to the dispatcher. Errors from single items are
 * collected and thrown together at the end. A static helper reports locked files inside a folder
 * by trying to open each one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Common.Wpf.Utils;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.Explorer.Messages;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class RemoveFromSyncTask : FileActivityTask
    {
        #region Constructors

        public RemoveFromSyncTask(FileActivityItem item,
            IDbContextHelper dbContextHelper,
            CommonService commonService, IFileActivityHandler fileActivityHandler) :
            base(item)
        {
            _dbContextHelper = dbContextHelper;
            _commonService = commonService;
            _fileActivityHandler = fileActivityHandler;
        }
        #endregion

        #region Variables
        private IDbContextHelper _dbContextHelper;
        private CommonService _commonService;
        private IFileActivityHandler _fileActivityHandler;
        #endregion

        #region Properties
        /// <summary>
        /// Asks the helper for the context on each read, so Process reads it once into a local and
        /// uses that one instance for all writes and the final SaveChanges.
        /// </summary>
        private DownloadsDbContext DownloadsDb
        {
            get
            {
                return _dbContextHelper.DownloadsDb();
            }
        }


        private string RootPath
        {
            get
            {
                return _commonService.RootPath;
            }
        }

        #endregion

        protected override void Process()
        {
            Item.ProgressPercent = 0;
            var items = ((MultiItemsFileActivityItem)Item).StorageItems;
            var count = items.Count;
            // The percentage share of one item. With 4 items the step is 25, and after the item at
            // index 1 the progress is 50. An empty list never enters the loop, so the infinite
            // step from dividing by zero is never used.
            var step = 100.0f / count;
            var stgItems = items;
            var deletedItems = new List<StorageItem>();
            var db = DownloadsDb;
            var rootPath = RootPath;
            var filesInProgress = new List<string>();
            var errors = new List<string>();

            // Pausing keeps other file activity from working on these paths while they are
            // deleted. Resume is guaranteed by the outer finally.
            _fileActivityHandler.Pause();
            try
            {
                for (var i = 0; i < stgItems.Count; i++)
                {
                    var stgItem = stgItems[i];
                    if (stgItem == null)
                        continue;

                    var deleted = false;
                    // Each item has its own try, so one failure adds its message to errors and the
                    // loop goes on with the next item.
                    try
                    {
                        var root = stgItem.Root;
                        if (root == null || root.StorageInfo == null)
                            continue;

                        var relativePath = stgItem.RelativePath;
                        // The local path is the sync root joined with the item's relative path.
                        // The deletes run only when that path exists, but the database cleanup
                        // below runs either way.
                        var pathname = Path.Combine(rootPath,relativePath);
                        if (stgItem is FolderItem)
                        {
                            if (Directory.Exists(pathname))
                            {
                                try
                                {
                                    // The path is marked as in progress before the delete, and the
                                    // finally records it whether the delete succeeded or threw.
                                    // The outer finally uses that record to release every marker.
                                    FilesInProgressUtil.Instance.AddFileInProgress(relativePath);
                                    if (!WinApiProvider.DeleteFile(pathname))
                                    {
                                        // When the delete fails, the folder is scanned only as far
                                        // as its first locked file, and that file is logged to
                                        // help explain the failure.
                                        var lockedFiles = GetLockedFilesInFolder(null, CancellationToken.None, pathname, true);
                                        if (lockedFiles != null && lockedFiles.Count > 0)
                                        {
                                            Logger.Error($"Locked file: {lockedFiles[0]}");
                                        }
                                        throw new FileActivityException($"Error deleting folder '{pathname}' !");
                                    }
                                }
                                finally
                                {
                                    filesInProgress.Add(relativePath);
                                }
                            }
                        }
                        else
                        {
                            if (File.Exists(pathname))
                            {
                                try
                                {
                                    FilesInProgressUtil.Instance.AddFileInProgress(relativePath);
                                    if (!WinApiProvider.DeleteFile(pathname))
                                    {
                                        throw new FileActivityException($"Error deleting file '{pathname}' !");
                                    }
                                }
                                finally
                                {
                                    filesInProgress.Add(relativePath);
                                }
                            }
                        }
                        // Records the item as neither synced nor just added, so its sync state is
                        // kept even though its local copy and file rows are removed.
                        db.AddSyncOptions(new SyncOptions
                        {
                            FileUrl = stgItem.FileUrl,
                            IsFolder = stgItem is FolderItem,
                            IsSynced = false,
                            IsJustAddedToSync = false,
                        }, false);

                        db.RemoveFile(relativePath, false);
                        db.RemoveFileInProgress(relativePath, false);
                        if (stgItem is FolderItem)
                        {
                            db.RemoveFolderSettings(stgItem.FileUrl);
                            // Appending the storage separator limits the prefix match to true
                            // descendants. For "/docs" it matches "/docs/x" but not "/docs2".
                            db.RemoveFolderSettingsStartsWith(stgItem.FileUrl + root.StorageInfo.PathSeparator);

                            // Each child's sync flags are cleared. Progress moves within this
                            // item's share: with 4 items, i = 1 and child j = 1 of 4, it is 25 +
                            // 6.25, which rounds to 31.
                            var childrenItems = db.FindAllSyncOptionsStartsWith(stgItem.FileUrl + root.StorageInfo.PathSeparator);
                            for (var j = 0; j < childrenItems.Count; j++)
                            {
                                var childrenItem = childrenItems[j];
                                childrenItem.IsSynced = false;
                                childrenItem.IsJustAddedToSync = false;
                                Item.ProgressPercent = Convert.ToInt32(i * step + step * j / childrenItems.Count);
                            }

                            // Local relative paths use a backslash, unlike the storage separator
                            // used for URLs above.
                            db.RemoveFilesStartsWith(relativePath + "\\", false);
                            db.RemoveFilesInProgressStartsWith(relativePath + "\\", false);
                        }
                        // This point is reached only when every step above has succeeded, so only
                        // those items are reported as removed afterwards.
                        deleted = true;
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex.Message);
                        Logger.Warn(ex);
                    }

                    Item.ProgressPercent = Convert.ToInt32(((i + 1) * step));

                    if (deleted == true)
                    {
                        deletedItems.Add(stgItem);
                    }
                    // Returning here still runs both finally blocks, so the work done so far is
                    // saved and the handler is resumed.
                    if (cancellationTokenSource.IsCancellationRequested == true)
                    {
                        return;
                    }
                }
            }
            finally
            {
                try
                {                    
                    // Saves all the queued database changes in one call, including those made
                    // before a cancellation or a failed item.
                    db.SaveChanges();

                    // Overlay icons are cached elsewhere, so the cache is cleared before the icons
                    // are refreshed.
                    Messenger.Default.Send(new Sync.Messages.ClearOverlayCacheMessage());

                    foreach (var filepath in filesInProgress)
                    {
                        FilesInProgressUtil.Instance.RemoveFileInProgress(filepath);
                    }

                    if (deletedItems != null)
                    {

                        // The overlay and UI updates run later on the UI thread. InvokeAsync does
                        // not wait, so the errors below can be thrown before these updates run.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            this.UpdateOverlaysForItems(deletedItems);

                            deletedItems.ForEach(delItem =>
                            {
                                Messenger.Default.Send(new UpdateStorageItemMessage(delItem,
                                    item =>
                                    {

                                    }));

                                Messenger.Default.Send(new RemoveFromSyncMessage(delItem));
                            });
                        });
                    }
                    if (errors.Count > 0)
                    {
                        if (deletedItems.Count > 0)
                        {
                            // Removed items are dropped from the item's own list, so after a
                            // partial failure it holds only the entries that failed.
                            stgItems.RemoveAll(i => deletedItems.Contains(i));
                        }

                        // All collected messages are thrown together, one per line, after the save
                        // and the markers have been dealt with.
                        throw new FileActivityException(string.Join("\n", errors));
                    }
                }
                finally
                {
                    _fileActivityHandler.Resume();
                }

            }
        }

        /// <summary>
        /// Clears the overlay and selection of each item and, for folders, of all loaded subfolders
        /// and files in turn. Each parent's overlay is refreshed as well.
        /// </summary>
        private void UpdateOverlaysForItems(IEnumerable<StorageItem> items)
        {
            foreach (var delItem in items)
            {
                delItem.UpdateOverlayIcon(false);
                delItem.IsSelected = false;

                if (delItem is FolderItem)
                {
                    var folderItem = delItem as FolderItem;
                    UpdateOverlaysForItems(folderItem.Folders);
                    UpdateOverlaysForItems(folderItem.Files);
                }

                delItem.Parent?.UpdateOverlayIcon(false, false);
            }
        }

        #region static methods
        /// <summary>
        /// Walks every entry under localPath in sorted order and returns the files that cannot be
        /// opened for reading. Either progress UI type may be passed as oProgressForm, and any
        /// other value is ignored. When processUntilFirst is set, the walk stops at the first
        /// locked file. Cancellation ends the walk early and returns what has been found so far.
        /// </summary>
        public static List<FileInfo> GetLockedFilesInFolder(object oProgressForm, CancellationToken ct, string localPath, bool processUntilFirst = false)
        {
            var progressWindow = oProgressForm as ProgressWindow;
            var progressForm = oProgressForm as ProgressForm<object>;

            var allFiles = Directory.GetFileSystemEntries(localPath, "*", SearchOption.AllDirectories).ToList();
            // The sort puts a directory's descendants right after it, which the reparse point skip
            // below relies on.
            allFiles.Sort((f1, f2) => f1.CompareTo(f2));

            progressWindow?.UpdateProgressBar(allFiles.Count, 0);
            progressForm?.UpdateProgressBar(allFiles.Count, 0.0f);

            var lockedFiles = new List<FileInfo>();
            for (int i = 0; i < allFiles.Count; i++)
            {
                if (ct.IsCancellationRequested)
                {
                    break;
                }

                var file = new FileInfo(allFiles[i]);
                try
                {
                    var attrs = File.GetAttributes(allFiles[i]);
                    if ((attrs & FileAttributes.ReparsePoint) != 0) // skip reparse points content
                    {
                        // Moves the index past every entry that begins with this path and a
                        // backslash, then steps back one so the loop's own increment lands on the
                        // first entry outside the reparse point. The reparse point entry itself is
                        // still checked below.
                        var pathPrefix = allFiles[i] + "\\";
                        i++;
                        while ((i < allFiles.Count) && allFiles[i].StartsWith(pathPrefix))
                        {
                            i++;
                        }
                        i--;
                    }
                    // Only non-directory entries are tested, since directories cannot be opened as
                    // files.
                    if ((attrs & FileAttributes.Directory) == 0 && IsFileLocked(file))
                    {
                        lockedFiles.Add(file);
                        if (processUntilFirst)
                        {
                            // Process until first locked file
                            break;
                        }
                    }
                    progressWindow?.UpdateProgressBar(allFiles.Count, i);
                    progressForm?.UpdateProgressBar(allFiles.Count, i);
                }
                catch (IOException ex)
                {
                    Messenger.Default.Send(new ProcessExceptionMessage { Source = null, Exception = ex });
                    // An entry whose attributes or check raise an IOException is reported through
                    // the messenger and also counted as locked.
                    lockedFiles.Add(file);
                }
            }
            return lockedFiles;
        }

        /// <summary>
        /// Counts a file as locked when opening it for reading, with read sharing, throws an
        /// IOException. The stream is closed at once on success, and other exception types are not
        /// caught here.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
        #endregion
    }
}
