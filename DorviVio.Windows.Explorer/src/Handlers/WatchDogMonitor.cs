/*
 * Runs on each timer tick to reconcile files recorded as opened in the downloads database with the
 * open tasks tracked in memory. Every file from either source is classified by FindErrors and
 * handed to WatchDogFileHandler: missing local copies lose their record, records without a task
 * are reopened, and tasks whose process has exited are closed. A file whose lock has vanished is
 * closed only after two NotLocked ticks in a row, counted in fileChecksCount, which persists
 * between ticks.
 */
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Interfaces.Tasks.FileOpen;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.WinApi;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class WatchDogMonitor : ITimerTask
    {
        /// <summary>
        /// NoWindow means the recorded process is no longer alive; NotLocked means the file was
        /// marked as locked but no process now holds it.
        /// </summary>
        private enum OpenedFileError
        {
            NoError = 0,
            NotExist = 1,
            NoWindow = 2,
            NoActivity = 3,
            NotLocked = 4,
        }

        private ITimer _timer;
        private OpenedFilesHandler _openedFilesHandler;
        private CommonService _commonService;
        private IDbContextHelper _dbContextHelper;
        private ILifetimeScope _resolver;

        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();
        /// <summary>
        /// Resolved from the lifetime scope on every access.
        /// </summary>
        private WatchDogFileHandler WatchDogFileHandler => _resolver.Resolve<WatchDogFileHandler>();

        // key: fileUrl, value: failsCount
        private Dictionary<string, int> fileChecksCount = new Dictionary<string, int>();

        public WatchDogMonitor(ITimer timer, OpenedFilesHandler openedFilesHandler, CommonService commonService, IDbContextHelper dbContextHelper, ILifetimeScope resolver)
        {
            _timer = timer;
            _openedFilesHandler = openedFilesHandler;
            _commonService = commonService;
            _dbContextHelper = dbContextHelper;
            _resolver = resolver;
        }

        public void Process(object parameter)
        {
            CheckOpenedFiles(parameter);
        }
        
        private void CheckOpenedFiles(object state)
        {
            Logger.SetCurrentThreadName("WatchDogMonitor");

            try
            {
                // Each property is read once into a local, so the whole tick uses one database
                // context and one handler.
                DownloadsDbContext DownloadsDb = this.DownloadsDb;
                WatchDogFileHandler WatchDogFileHandler = this.WatchDogFileHandler;

                List<OpenedFile> openedFilesDb = DownloadsDb.OpenedFiles.ToList();
                var openedTasksCopy = _openedFilesHandler.OpenedItems;

                var bothSource = openedTasksCopy.Select(a => a.OpenedFileInfo);
                // Union is keyed on FileUrl and keeps the first occurrence, so for a URL in both
                // sources the database record is the one checked. Tasks without a record are still
                // checked through their OpenedFileInfo.
                var filesToCheck = openedFilesDb.Union(bothSource, new LambdaEqualityComparer<OpenedFile, string>(x => x.FileUrl));
                foreach (OpenedFile file in filesToCheck)
                {
                    //Check Errors
                    var error = FindErrors(file, openedTasksCopy);
                    if (error != OpenedFileError.NotLocked)
                        fileChecksCount.Remove(file.FileUrl);

                    // Logged for every checked file, including those with NoError.
                    Logger.Error("File: '{0}' - {1}", file, error);

                    //Fix Errors
                    switch (error)
                    {
                        case OpenedFileError.NotExist:
                            WatchDogFileHandler.RemoveFile(file);

                            break;
                        case OpenedFileError.NoActivity:
                            WatchDogFileHandler.ReopenFile(file);
                            break;
                        case OpenedFileError.NoWindow:
                            WatchDogFileHandler.CloseActivity(file, openedTasksCopy);
                            break;
                        case OpenedFileError.NotLocked:
                            // The first NotLocked result only records a count, which leaves one
                            // tick for a lock that is briefly released. The entry is cleared once
                            // the file is closed, or on a tick with any other result.
                            if (fileChecksCount.ContainsKey(file.FileUrl) && fileChecksCount[file.FileUrl] > 0)
                            {
                                fileChecksCount.Remove(file.FileUrl);
                                WatchDogFileHandler.CloseActivity(file, openedTasksCopy);
                            }
                            else
                            {
                                // On the first tick this stores 1. If the next tick is also
                                // NotLocked, it sees 1, removes the entry and closes the task.
                                int count = fileChecksCount.ContainsKey(file.FileUrl) ? fileChecksCount[file.FileUrl] : 0;
                                fileChecksCount[file.FileUrl] = count + 1;
                            }
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception ends the pass for this tick; files not yet visited are checked on
                // the next tick.
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns a single result. A missing local file takes precedence over a missing task, and
        /// the process checks run only when both exist. A ProcessId of 0 skips the process checks
        /// and leaves NoError.
        /// </summary>
        private OpenedFileError FindErrors(OpenedFile file, IReadOnlyCollection<IFileOpenTask> activities)
        {
            string esFolder = _commonService.RootPath;
            string filePath = Path.Combine(esFolder, file.RelPath);

            var error = OpenedFileError.NoError;
            if (!File.Exists(filePath))
            {
                error = OpenedFileError.NotExist;
            }
            else if (!activities.Any(x => x.OpenedFileInfo.FileUrl.Equals(file.FileUrl)))
            {
                error = OpenedFileError.NoActivity;
            }

            if (error == OpenedFileError.NoError || error == OpenedFileError.NoWindow)
            {
                if (file.ProcessId != 0)
                {
                    if (!GalsaRio.Common.Utils.ProcessUtil.IsProcessAlive(file.ProcessId))
                    {
                        error = OpenedFileError.NoWindow;
                    }
                    else if (file.IsFileLocked && RestartManager.WhoIsLocking(Path.Combine(esFolder, file.RelPath)).Count == 0)
                    {
                        // Set when IsFileLocked is true but Restart Manager reports no process
                        // holding the file, even though the recorded process is still alive.
                        error = OpenedFileError.NotLocked;
                    }
                }
            }

            return error;
        }
    }
}
