/*
 * Holds the state of one backup run: admin folders from the server schedule, user folders from the
 * local database, the server BackupId and the list of upload errors. Errors arrive as messenger
 * notifications: LocalFileBackupTask sends a BackupUploadStatusMessage on failure, and
 * BackupFinishTask later reads the Errors list. RefreshBackupState rebuilds both folder lists. It
 * fetches the schedule first and loads user paths only when that succeeded and the debug
 * user-backup setting is on. Each configured path becomes an ESFiles entry split into a drive root
 * and a relative name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DorviVio.Windows.Common.Backups;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.LocalStore.Models;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Log;

namespace DorviVio.Windows.Sync.Tasks.Backup
{
    public class BackupService
    {
        const string USER_PROFILE_MASK = "%UserProfile%";

        IFileActivityHandler _fileActivityHandler;
        IMessenger _messenger;
        BackupsSoapHandler _backupsSoapHandler;
        BackupDbService _backupDbService;
        Configuration _configuration;

        public UserBackupSchedule Schedule;
        public int BackupId;
        /// <summary>
        /// Each read wraps the current list in a new read-only view. A view taken before a refresh
        /// keeps pointing at the old list, because the refresh replaces the list object instead of
        /// clearing it.
        /// </summary>
        public IReadOnlyCollection<ESFiles> AdminFolders
        {
            get
            {
                return new ReadOnlyCollection<ESFiles>(_adminFolders);
            }
        }
        public IReadOnlyCollection<ESFiles> UserFolders
        {
            get
            {
                return new ReadOnlyCollection<ESFiles>(_userFolders);
            }
        }

        IList<ESFiles> _adminFolders = new List<ESFiles>();
        IList<ESFiles> _userFolders = new List<ESFiles>();
        
        public List<UserPathBackupError> Errors = new List<UserPathBackupError>();

        public BackupService(IFileActivityHandler fileActivityHandler, BackupsSoapHandler backupsSoapHandler, BackupDbService backupDBService, IMessenger messenger, Configuration configuration)
        {
            _fileActivityHandler = fileActivityHandler;
            _backupsSoapHandler = backupsSoapHandler;
            _backupDbService = backupDBService;
            _messenger = messenger;
            _configuration = configuration;

            // Registering in the constructor captures errors for as long as the instance lives;
            // the finalizer removes the registration.
            _messenger.Register<BackupUploadStatusMessage>(this, BackupUploadStatusMessageHandler);
        }

        ~BackupService()
        {
            _messenger.Unregister<BackupUploadStatusMessage>(this, BackupUploadStatusMessageHandler);
        }

        private void BackupUploadStatusMessageHandler(BackupUploadStatusMessage message)
        {
            // Only Error messages are recorded; StartUpload and EndUpload are ignored here. The
            // error text comes from the file's ErrorMessage, which the sender fills in before
            // sending.
            if (BackupAction.Error == message.BackupAction)
            {
                var Error = new UserPathBackupError()
                {
                    BackupFolder = Path.Combine(message.File.MappedFolderNewPath, message.File.Name),
                    ErrorMessage = message.File.ErrorMessage,
                    ErrorTime = DateTime.UtcNow,
                    IsFolder = message.File.IsFolder,
                    Name = message.File.FileName,
                    RelativePath = message.File.Name,
                    IsCustomFolder = true
                };

                Errors.Add(Error);
            }
        }

        public bool RefreshBackupState()
        {
            // Both lists are replaced before the schedule call, so a failed refresh leaves them
            // empty rather than holding the previous run's folders.
            _adminFolders = new List<ESFiles>();
            _userFolders = new List<ESFiles>();

            bool success = RefreshBackupSchedule();
            if (!success)
            {
                return success;
            }

            if (_configuration.Debug.IsUserBackupEnabled)
            {
                RefreshUserBackupPaths();
            }

            return true;
        }

        public bool RefreshBackupSchedule()
        {
            Schedule = _backupsSoapHandler.GetBackupSchedule();
            // A null schedule, a null folder list or an empty folder list counts as failure, and
            // no folders are mapped.
            if (Schedule == null || Schedule.Folders == null || Schedule.Folders.Count() < 1)
            {
                return false;
            }

            //Map folders
            foreach (string folder in Schedule.Folders)
            {
                // Expands the profile placeholder and splits at the first separator. For example,
                // C:\Data\Reports gives root C:\, Name Data\Reports and FileName Reports. With no
                // separator, IndexOf returns -1, so the root is empty and Name is the whole path.
                string folderPath = folder.Replace(USER_PROFILE_MASK, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
                string rootPath = folderPath.Substring(0, folderPath.IndexOf(Path.DirectorySeparatorChar) + 1);

                ESFiles file = new ESFiles
                {
                    FileName = Path.GetFileName(folderPath),
                    Name = folderPath.Substring(rootPath.Length),
                    IsFolder = true,
                    StorageName = "",
                    FileAction = QueueFileAction.AdminBackupFolder,
                    MappedFolderNewPath = rootPath
                };

                // Appends without clearing. RefreshBackupState clears the list first, so calling
                // this method on its own adds to folders already held.
                _adminFolders.Add(file);
            }

            return true;
        }

        public void RefreshUserBackupPaths()
        {
            // Loaded paths go through the same root and name split as the schedule folders; a null
            // or empty result leaves the list empty.
            _userFolders = new List<ESFiles>();
            var paths = _backupDbService.LoadBackupPathsFromDB();
            if (paths != null && paths.Count() > 0)
            {
                foreach (BackupPaths path in paths)
                {
                    //Map folders

                    string folderPath = path.Path.Replace(USER_PROFILE_MASK, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
                    string rootPath = folderPath.Substring(0, folderPath.IndexOf(Path.DirectorySeparatorChar) + 1);

                    ESFiles file = new ESFiles
                    {
                        FileName = Path.GetFileName(folderPath),
                        Name = folderPath.Substring(rootPath.Length),
                        IsFolder = true,
                        StorageName = "",
                        FileAction = QueueFileAction.AdminBackupFolder,
                        MappedFolderNewPath = rootPath
                    };

                    _userFolders.Add(file);
                }
            }
        }

        public bool IsBackupAlreadyRunning()
        {
            Logger.Debug("Enter to IsBackupAlreadyRunning");

            bool result = false;
            try
            {
                // A backup counts as running while any queued sync item of Backup type is
                // unfinished. The finally block logs the exit even if enumerating the queue
                // throws.
                result = _fileActivityHandler.QueueItems.Any(q =>
                      q is FileActivitySyncItem syncItem &&
                      Services.SyncType.Backup == syncItem.SyncType &&
                      !q.IsFinished
                    );
            }
            finally
            {
                Logger.Debug($"Exit from IsBackupAlreadyRunning. result: {result}.");
            }

            return result;
        }
    }
}
