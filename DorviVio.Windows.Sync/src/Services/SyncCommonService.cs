/*
 * Coordinates startup and shared file checks for the sync client. Process, the timer-task entry
 * point, upgrades the local downloads database, starts a background wait that queues tag-category
 * loading after login, points the file system watcher at the root folder with symlinked storage
 * subfolders filtered out, and then subscribes to login, exit and policy messages. Those messages
 * requeue a status check or start and stop the watcher. Other code reaches the last-constructed
 * instance through Instance to compare stored file records with server and disk values, to mark
 * paths as in progress around an action, and to delete files together with their database record.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Common.Wpf.Messages;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Messages;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using PostSharp.Aspects.Dependencies;
using GalsaRio.Common.Utils;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Common.Services;

namespace DorviVio.Windows.Sync.Services
{
    public class SyncCommonService : ITimerTask
    {
        private ITimer _timer;
        private IMessenger _messenger;
        private IFileActivityHandler _fileActivityHandler;
        private FileSystemWatcherService _fileSystemWatcherService;

        private IDbContextHelper _dbContextHelper;
        /// <summary>
        /// Evaluated through the helper on every access, so each use asks it for the database
        /// context again.
        /// </summary>
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();

        private CommonService _commonService;
        /// <summary>
        /// Read from the common service on each access, so path checks below always use its current
        /// root.
        /// </summary>
        private string RootPath => _commonService.RootPath;
        private int FilesCountLimit => _commonService.FilesCountLimit;

        private ILoginStatusProvider _loginStatusProvider;
        private IApiVersionProvider _apiVersionProvider;

        /// <summary>
        /// Set by the constructor, so it points at the most recently constructed instance and stays
        /// null until one exists.
        /// </summary>
        public static SyncCommonService Instance { get; private set; }
        /// <summary>
        /// Both lists stay null until a LoadTagCategoriesTask finishes with matching parameters.
        /// </summary>
        public List<DocumentTagCategoryEx> DocumentTagCategories { get; private set; }
        public List<DocumentTag> DocumentTagsDefault { get; private set; }
        public bool IsDocumentTagsSupport => SettingsBase<Configuration>.Instance.UserSettings.DocumentTagsConfigured;

        public SyncCommonService(ITimer timer, IMessenger messenger, IFileActivityHandler fileActivityHandler,
            FileSystemWatcherService fileSystemWatcherService, IDbContextHelper dbContextHelper, 
            CommonService commonService, ILoginStatusProvider loginStatusProvider, IApiVersionProvider apiVersionProvider)
        {
            // Assigned before any dependency is stored, so code reading Instance during
            // construction can see fields that are still unset.
            Instance = this;

            _timer = timer;
            _messenger = messenger;
            _fileActivityHandler = fileActivityHandler;
            _fileSystemWatcherService = fileSystemWatcherService;
            _dbContextHelper = dbContextHelper;
            _commonService = commonService;
            _apiVersionProvider = apiVersionProvider;

            _loginStatusProvider = loginStatusProvider;
        }

        public void Process(object parameter)
        {
            //Upgrade downloads.db during version upgrade
            var localDbRepairService = new LocalDbRepairService(_dbContextHelper, _commonService);
            // Runs before the tag task and the watcher are set up, so both start against the
            // upgraded database.
            localDbRepairService.DatabaseUpgrade();
            RunLoadTagCategoriesTask();

            ReInitFileSystemWatcher();

            // Handlers are registered only after the watcher has been initialised, so messages
            // sent before this point are not handled here.
            _messenger.Register<ShareLoginResultMessage>(this, ShareLoginResultMessageHandler);
            _messenger.Register<ApplicationExitMessage>(this, ApplicationExitMessageHandler);
            _messenger.Register<PolicySettingsUpdatedMessage>(this, PolicySettingsUpdatedMessageHandler);
        }

        private void ShareLoginResultMessageHandler(ShareLoginResultMessage result)
        {
            // Queued for every login result, since the message's contents are never inspected.
            _fileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(CheckHomingStatusTask)));
        }

        public async void RunLoadTagCategoriesTask()
        {
            // Polls every 200 ms until login has succeeded, so tag loading never starts before
            // login. Because the method is async void, Process does not wait for this loop, and an
            // exception here is not seen by the caller.
            while (!_loginStatusProvider.LoginStatus.Equals(ShareLoginStatus.Success))
            {
                await Task.Delay(200);
            }
            // With any other API version nothing is queued, and the tag properties keep their
            // previous values.
            if (!_apiVersionProvider.IsVersion_9_1_1())
            {
                return;
            }
            var item = new FileActivityTimerItem(typeof(LoadTagCategoriesTask));
            // The handler is attached before queuing so it cannot miss the task's completion.
            item.Finished += LoadTagCategoriesTask_Finished;
            _fileActivityHandler.AddToQueue(item);
        }

        private void LoadTagCategoriesTask_Finished(FileActivityItem item)
        {
            // Detaching first means each queued item updates the tag lists at most once.
            item.Finished -= LoadTagCategoriesTask_Finished;
            if (item.Parameters is LoadTagCategoriesItemParameters param)
            {
                DocumentTagCategories = param.DocumentTagCategories;
                DocumentTagsDefault = param.DocumentTagsDefault;
            }
        }

        private void ReInitFileSystemWatcher()
        {
            // Symlinked storage folders are handed to the watcher as filtered paths so it can
            // treat them separately from the root tree.
            var filteredPaths = GetSymbolicLinks();

            _fileSystemWatcherService.ReInit(RootPath, filteredPaths);
        }

        private void ApplicationExitMessageHandler(ApplicationExitMessage message)
        {
            _fileSystemWatcherService.KillFilterThread();
        }

        private void PolicySettingsUpdatedMessageHandler(PolicySettingsUpdatedMessage message)
        {
            // A missing settings object counts as desktop sync disabled, which stops a running
            // watcher thread.
            var isDesktopSyncEnabled = message.Settings?.DesktopSync ?? false;
            var current = _fileSystemWatcherService.IsThreadRunning;

            Logger.Debug("IsDesktopSyncEnabled: Current - {0}, New - {1}", current, isDesktopSyncEnabled);
            // Acts only when the requested state differs from whether the watcher thread is
            // running, so repeated identical policies do nothing.
            if (isDesktopSyncEnabled != current)
            {
                if (isDesktopSyncEnabled)
                {
                    ReInitFileSystemWatcher();
                }
                else
                {
                    _fileSystemWatcherService.KillFilterThread();
                }
            }
        }

        public List<string> GetSymbolicLinks()
        {
            var filteredPaths = new List<string>();
            foreach (var item in SettingsBase<Configuration>.Instance.Storages)
            {
                // For example, RootPath "C:\Sync" and storage "Docs" give "C:\Sync\Docs\".
                var storagePath = Path.Combine(RootPath, item.Name) + @"\";

                // Only the storage folder's immediate subfolders are examined, not deeper levels.
                filteredPaths.AddRange(GetSymlinksPaths(storagePath));
            }
            return filteredPaths;
        }

        private List<string> GetSymlinksPaths(string path)
        {
            var folders = new List<string>();
            try
            {
                var paths = Directory.GetDirectories(path);
                for (var i = 0; i < paths.Length; i++)
                {
                    // The ReparsePoint attribute is set on symbolic links and junctions alike, so
                    // both end up in the list.
                    if ((File.GetAttributes(paths[i]) & FileAttributes.ReparsePoint) != 0)
                    {
                        folders.Add(paths[i]);
                    }
                }
            }
            catch
            {
            }
            // Any failure, such as a storage folder that does not exist, ends the scan and returns
            // whatever was collected before it, possibly an empty list.
            return folders;
        }

        public void RunInProgress(string path, Action action)
        {
            var isInRootFolder = path.StartsWith(RootPath);
            // RootPath is matched without a trailing separator, so "C:\Sync\a.txt" under root
            // "C:\Sync" yields "\a.txt", keeping its leading backslash.
            var relativePath = isInRootFolder ? path.Substring(RootPath.Length) : "";

            if (isInRootFolder)
            {
                FilesInProgressUtil.Instance.AddFileInProgress(relativePath);
            }

            // The finally block removes the in-progress mark even when the action throws, and the
            // exception still reaches the caller.
            try
            {
                action.Invoke();
            }
            finally
            {
                if (isInRootFolder)
                {
                    FilesInProgressUtil.Instance.RemoveFileInProgress(relativePath);
                }
            }
        }

        public bool CheckServerChangingInLSI(string filename, long newsize, long newtime)
        {
            // A missing record is passed on as null, which the overload below reports as a change.
            ESFiles file = DownloadsDb.FindOneFileByName(filename);
            return CheckServerChangingInLSI(filename, newsize, newtime, file);
        }

        public bool CheckServerChangingInLSI(string filename, long newsize, long newtime, ESFiles file)
        {
            if (file != null)
            {
                Logger.LogI("Size - (" + file.ServerSize + " = " + newsize + "), LMT - (" + 
                    $"{file.ServerLMT.DateTimeFromUnixTimestamp().ToLocalTime()} = " +
                    $"{newtime.DateTimeFromUnixTimestamp().ToLocalTime()}). file error is {file.Error}");

                // For a record flagged with an error, the timestamp is ignored and a change is
                // reported only when the new size differs from both stored sizes. For example,
                // server 100, local 120 and new 120 return false.
                if (file.Error)
                {
                    if (file.ServerSize != newsize && file.LocalSize != newsize)
                    {
                        return true;
                    }
                }
                else if (file.ServerSize != newsize || file.ServerLMT != newtime)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        public bool CheckLocalChangingInLSI(string relpath, string fullpath, ESFiles file)
        {
            // FileInfo.Length in the overload throws FileNotFoundException when the file does not
            // exist.
            var fileInfo = new FileInfo(fullpath);
            return CheckLocalChangingInLSI(relpath, fileInfo, file);
        }

        public bool CheckLocalChangingInLSI(string relpath, FileInfo fileinfo, ESFiles file)
        {
            long size = fileinfo.Length;
            DateTime lmt = fileinfo.LastWriteTimeUtc;

            if (file != null)
            {
                Logger.LogI("File - {4}, Size - (dF: {0} = lF: {1}), LMT (UTC) - (dF: {2} = lF: {3})",
                    file.LocalSize, size, file.LocalLMT.ToString(), lmt.ToString(), relpath);

                // Equal size with a different timestamp is settled by hashing the whole file when
                // a stored MD5 exists. A matching hash means only the timestamp moved, so no
                // change is reported.
                if (file.LocalSize == size && file.LocalLMT != lmt && !string.IsNullOrEmpty(file.MD5Hash))
                {
                    string md5 = HashUtil.ComputeEntireFileHash(fileinfo.FullName);
                    // The comparison ignores case, so upper- and lower-case hex forms of the same
                    // hash are treated as equal.
                    if (file.MD5Hash.Equals(md5, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }
                    return true;
                }
                else if (file.LocalSize != size || file.LocalLMT != lmt)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        public void CheckDriveOverflow(string driveName)
        {
            Logger.Info("Drive: {0}", driveName);

            int driveFilesCount = 0;

            bool driveFilesCountOverflow = driveFilesCount > FilesCountLimit;
            string str = $"Drive - {driveName}, IsOverflow - {driveFilesCountOverflow}, DriveFilesCount - {driveFilesCount}, FilesCountLimit - {FilesCountLimit}";
            if (driveFilesCountOverflow)
            {
                throw new DriveOverflowException(driveName);
            }
            Logger.Info(str);
        }

        public void DeleteFile(string filePath)
        {
            try
            {
                // The trailing separator makes the relative path start without a backslash, for
                // example "C:\Sync\Docs\a.txt" gives "Docs\a.txt".
                string rootLocalPath = RootPath + @"\";
                if (filePath.StartsWith(rootLocalPath))
                {
                    string relativePath = filePath.Substring(rootLocalPath.Length);
                    // The database record is removed before the file itself, so the record is gone
                    // even if the delete later fails.
                    DownloadsDb.RemoveFile(relativePath);
                    // The delete runs through the in-progress utility so it is tracked under the
                    // same relative path.
                    FilesInProgressUtil.Instance.ProcessFile(relativePath, () =>
                    {
                        WinApiProvider.DeleteFile(filePath);
                    });
                }
                else
                {
                    WinApiProvider.DeleteFile(filePath);
                }
            }
            catch (Exception exception)
            {
                Logger.Warn(exception);
            }
        }
    }
}
