/*
 * Runs a maintenance pass over the downloads database. It first gets invalid download entries from
 * the repair service and then pauses the main sync timer. During the pause it removes missing
 * files, duplicate sync options and folder settings, closes out stale cancellable history, and
 * deletes old history. It also marks sync options that have files below them as folders. All edits
 * go through one context reference, and the finally block resumes the timer and saves, logging
 * rather than rethrowing a save failure.
 */
namespace DorviVio.Windows.Sync.Tasks.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Autofac;

    using DorviVio.Windows.FileActivity.Tasks;
    using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
    using DorviVio.Windows.LocalStore;
    using DorviVio.Windows.Sync.Interfaces;
    using DorviVio.Windows.Sync.Services;
    using DorviVio.Windows.Sync.ViewModel.LocalDbRepair;

    using GalsaRio.Common.Config;
    using GalsaRio.Log;

    using Logger = GalsaRio.Log.Logger;

    /// <summary>
    /// Daily maintenance task for the local downloads database
    /// </summary>
    public class LocalDatabaseMaintainTask : FileActivityTask
    {
        /// <summary>
        /// History records that started before now minus thirty days mark the cutoff for deletion
        /// below.
        /// </summary>
        private static readonly TimeSpan FILE_SYNC_HISTORY_MAX_AGE = TimeSpan.FromDays(30);

        private ITimer _syncTimer;

        private IDbContextHelper _dbContextHelper;

        private LocalDbRepairService _localDbRepairService;

        private IFileActivityHandler _fileActivityHandler;

        public LocalDatabaseMaintainTask(
            FileActivityItem item,
            IDbContextHelper dbContextHelper,
            LocalDbRepairService localDbRepairService,
            IFileActivityHandler fileActivityHandler,
            ILifetimeScope container)
            : base(item)
        {
            // The timer is resolved by name; it is paused for the whole pass and resumed in the
            // finally block.
            this._syncTimer = container.ResolveNamed<ITimer>("MainSyncTimer");

            this._dbContextHelper = dbContextHelper;
            this._localDbRepairService = localDbRepairService;
            this._fileActivityHandler = fileActivityHandler;
        }

        /// <summary>
        /// Each read calls DownloadsDb(); Process reads it once into a local, so every edit and the
        /// final SaveChanges use that one reference.
        /// </summary>
        private DownloadsDbContext DownloadsDb => this._dbContextHelper.DownloadsDb();

        protected override void Process()
        {
            Logger.Info("***** Daily DownloadFiles maintenance started. *****");

            // Collected before the timer is paused and before any database edits.
            List<LocalDbRepairFileInfo> fileErrors = this._localDbRepairService.GetInvalidDownloadFiles();

            var dFiles = this.DownloadsDb;

            this._syncTimer.Pause();
            try
            {
                // filter "LastModTimeDifferent" errors if the errors exceed 30% of all files (for cloud storages)
                if (((float)fileErrors.Count() / dFiles.Files.Count()) > 0.3f)
                {
                    fileErrors.RemoveAll(e => e.Status == LocalDbRepairFileStatus.LastModTimeDifferent);
                    if (((float)fileErrors.Count() / dFiles.Files.Count()) > 0.1f)
                    {
                        this.LogW("***** TO MANY ERRORS in download files skippping, possible mishandling...");
                    }
                }

                if (fileErrors.Count > 0)
                {
                    Logger.Error("***** ERRORS found in DownloadFiles: {0}", fileErrors.Count);
                }
                else
                {
                    Logger.Info("***** No errors found. *****");
                }

                // audit download files against db sync_files, clean download files invalid records
                foreach (var fileError in fileErrors)
                {
                    // Only NotExist errors remove records; other statuses are just counted in the
                    // log.
                    if (fileError.Status == LocalDbRepairFileStatus.NotExist)
                    {
                        dFiles.RemoveFile(fileError.RelativeName);
                    }
                }

                // clean duplicate sync options
                dFiles.SyncOptions.GroupBy(so => so.FileUrl).Where(group => group.Count() > 1).ToList()
                    .Select(go => go.OrderBy(so => so.Id)).Select(gr => gr.Take(gr.Count() - 1)).ToList()
                    .ForEach(o => { o.ToList().ForEach(s => dFiles.SyncOptions.Remove(s)); });

                // clean duplicate folder settings
                dFiles.FoldersSettings.GroupBy(fs => fs.FolderUrl).Where(group => group.Count() > 1).ToList()
                    .Select(go => go.OrderBy(fs => fs.Id)).Select(gr => gr.Take(gr.Count() - 1)).ToList()
                    .ForEach(fs => { fs.ToList().ForEach(_fs => dFiles.FoldersSettings.Remove(_fs)); });

                // An empty queue gives 0 as the bound for the history step below.
                var minId = this._fileActivityHandler.QueueItems.FirstOrDefault()?.Id ?? 0;

                Logger.Info($">>> LocalDatabaseMaintainTask.Process: minId = {minId} ! {FileActivityStatus.Processing}");

                // clean processed/cancelled history older than lowest queue item id - they must be finished
                dFiles.FileSyncHistory.Where(r => r.Id < minId)
                    .Where(r => r.IsCancellable && r.IsSync && r.IsFSW == false).ToList()
                    .ForEach(r =>
                    {
                        // Matching records are only marked Completed and no longer cancellable;
                        // nothing is deleted here.
                        r.IsCancellable = false;
                        r.Status = FileActivityStatus.Completed.ToString();
                    });

                // clean sync history completed older than FILE_SYNC_HISTORY_MAX_AGE days
                var minDt = DateTime.Now.Subtract(FILE_SYNC_HISTORY_MAX_AGE);
                // The query is deferred; Count and Max each run it against the context.
                var history = dFiles.FileSyncHistory.Where(r => r.StartTime < minDt);
                if(history.Count() > 0)
                {
                    // Deletion uses an Id bound, not the date. With old records having Ids 5 and
                    // 12, every record with Id up to 12 is removed, including one with Id 10 that
                    // started recently.
                    long maxId = history.Max(r => r.Id);
                    history = dFiles.FileSyncHistory.Where(r => r.Id <= maxId);
                    history.ToList().ForEach(r => { dFiles.FileSyncHistory.Remove(r); });
                }

                // mark sync options that contain sub items as folders on all storages
                foreach (var storage in SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.Storages)
                {
                    // Trailing separator characters are trimmed so the root matches a stored URL
                    // written without one; with separator "/", "root/" becomes "root".
                    var folderUrl = storage.Url.TrimEnd(storage.PathSeparator.ToCharArray());

                    var folder = dFiles.FindOneSyncOptionsByUrl(folderUrl);
                    if (folder != null && !folder.IsFolder)
                    {
                        folder.IsFolder = true;
                    }

                    var pathSep = storage.PathSeparator;
                    // A sync option becomes a folder when it is not yet one, has no sync option
                    // under its URL plus separator, but has at least one file under that prefix;
                    // "a/b" with file "a/b/c.txt" and no option "a/b/..." qualifies.
                    var folderFiles = dFiles.FindAllSyncOptionsStartsWith(storage.Url).Where(so =>
                    {
                        if (!so.IsFolder && dFiles.FindAllSyncOptions(_so => _so.FileUrl.StartsWith(so.FileUrl + pathSep)).Count == 0 &&
                            dFiles.FindAllFiles(f => f.FileURL.StartsWith(so.FileUrl + pathSep)).Count > 0)
                        {
                            return true;
                        }

                        return false;
                    }).ToList();

                    folderFiles.ForEach(so =>
                    {
                        so.IsFolder = true;
                    });
                }
            }
            finally
            {
                // Runs even if a step throws, so edits made before the failure are still saved; a
                // failed save is only logged.
                this._syncTimer.Resume();

                try
                {
                    dFiles.SaveChanges();
                }
                catch (Exception ex)
                {
                    Logger.LogE(ex);
                }
            }
        }
    }
}
