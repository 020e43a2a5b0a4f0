/*
 * Keeps a view's list of backed-up folders and their upload state in step with the backup service
 * and with messenger traffic. The constructor stores its services, wires two commands, subscribes
 * to backup messages and reads the two user-backup flags from the configuration singleton. Only
 * then does it build the list, because the build reads one of those flags. The list is rebuilt on
 * construction, on an AddToBackup message and after a confirmed delete, and each rebuild replaces
 * the whole collection. Upload start and end messages only update the progress state of the
 * existing items, by matching queue paths against folder paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DorviVio.Desktop.UI.Core;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Tasks.Backup;
using GalsaRio.Common.Config;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class BackupStatusUCState
    {
        private readonly IFileActivityHandler _fileActivityHandler;
        private readonly IMessenger _messenger;
        private readonly Dispatcher _dispatcher;
        private readonly BackupDbService _backupDBService;
        private readonly BackupService _backupService;

        private bool _isLoading;

        /// <summary>
        /// True only while RefreshBackupPathsList runs; the finally block resets it even when
        /// building the list throws.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set => _isLoading = value;
        }

        private bool _isEnableUserBackupDriver;
        /// <summary>
        /// Bound toggle whose value reaches the configuration only when
        /// ChangeUserBackupDriveCommand runs, not when it is set.
        /// </summary>
        public bool IsEnableUserBackupDrive
        {
            get => _isEnableUserBackupDriver;
            set => _isEnableUserBackupDriver = value;
        }

        private bool _isUserBackupEnabled;
        /// <summary>
        /// Read once in the constructor from the debug section of the configuration; each rebuild
        /// checks it to decide whether user folders join the list.
        /// </summary>
        public bool IsUserBackupEnabled
        {
            get => _isUserBackupEnabled;
            set => _isUserBackupEnabled = value;
        }

        private ObservableCollection<BackupStatusItem> _BackupItemsList;
        /// <summary>
        /// Replaced by a new collection on every rebuild, while the upload handler changes the
        /// existing items in place.
        /// </summary>
        public ObservableCollection<BackupStatusItem> BackupItemsList
        {
            get => _BackupItemsList;
            private set => _BackupItemsList = value;
        }
        private ICommand _DeleteBackupPathCommand;
        public ICommand DeleteBackupPathCommand
        {
            get => _DeleteBackupPathCommand;
            private set => _DeleteBackupPathCommand = value;
        }
        private ICommand _ChangeUserBackupDriveCommand;
        public ICommand ChangeUserBackupDriveCommand
        {
            get => _ChangeUserBackupDriveCommand;
            private set => _ChangeUserBackupDriveCommand = value;
        }

        private IView _view { get; set; }

        #region Constructor

        public BackupStatusUCState(IView view, IMessenger messenger,
            IFileActivityHandler fileActivityHandler, BackupsSoapHandler backupsSoapHandler,
            BackupDbService backupDBService, BackupService backupService,
            Dispatcher dispatcher)
        {
            _view = view;
            _fileActivityHandler = fileActivityHandler;
            _messenger = messenger;
            _dispatcher = dispatcher;
            _backupDBService = backupDBService;
            _backupService = backupService;

            DeleteBackupPathCommand = new DelegateCommand(DeleteBackupPath);
            ChangeUserBackupDriveCommand = new DelegateCommand(ChangeUserBackupDriveCommandExecute);

            // Subscribed before the first build so that later AddToBackup and upload messages
            // reach this instance.
            _messenger.Register<BackupMessage>(this, BackupMessageHandler);
            _messenger.Register<BackupUploadStatusMessage>(this, BackupUploadStatusMessageHandler);

            IsEnableUserBackupDrive = SettingsBase<Configuration>.Instance.IsEnableUserBackupDrive;
            IsUserBackupEnabled = SettingsBase<Configuration>.Instance.Debug.IsUserBackupEnabled;

            Initialize();
        }
        #endregion
        #region Handle messages from Messenger

        private void BackupUploadStatusMessageHandler(BackupUploadStatusMessage message)
        {
            // Any other upload action leaves the items untouched.
            if (BackupAction.EndUpload == message.BackupAction || BackupAction.StartUpload == message.BackupAction)
            {
                foreach (var item in BackupItemsList)
                {
                    // Matching is a plain prefix test on the local path, so a folder C:\Docs
                    // matches an in-progress queue item at C:\Docs\a.txt; a null LocalPath counts
                    // as no match, and only the first match per folder is kept.
                    var oueueItem = _fileActivityHandler.QueueItems.FirstOrDefault(q => q.IsProgress && (q.LocalPath?.StartsWith(item.Path) ?? false));
                    // With no match the item is marked idle and its current backup item becomes
                    // null.
                    item.InProgress = oueueItem != null;
                    item.CurrentBackupItem = oueueItem;
                }
            }
        }


        /// <summary>
        /// Only AddToBackup rebuilds the list; other backup actions and a null message are ignored.
        /// </summary>
        private void BackupMessageHandler(BackupMessage message)
        {
            if (BackupAction.AddToBackup == message?.BackupAction)
            {
                Initialize();
            }
        }
        #endregion

        /// <summary>
        /// (Re)builds the list of backed-up folders.
        /// </summary>
        private void Initialize() => RefreshBackupPathsList();

        private void RefreshBackupPathsList()
        {
            IsLoading = true;
            try
            {
                List<BackupStatusItem> backupItems = new List<BackupStatusItem>();
                // Each entry's path joins the mapped folder path with the folder name, so
                // D:\Backup and Photos give D:\Backup\Photos; admin folders are listed whatever
                // the user-backup flag says.
                _backupService.AdminFolders.ToList().ForEach(p => backupItems.Add(new BackupStatusItem() { Path = System.IO.Path.Combine(p.MappedFolderNewPath, p.Name), BackupType = BackupType.Admin }));

                // User folders appear only while user backup is enabled, so turning it off hides
                // them without deleting them. They are read again from the database, so an added or
                // removed folder shows at once.
                if (IsUserBackupEnabled)
                {
                    _backupService.RefreshUserBackupPaths();
                    _backupService.UserFolders.ToList().ForEach(p => backupItems.Add(new BackupStatusItem() { Path = System.IO.Path.Combine(p.MappedFolderNewPath, p.Name), BackupType = BackupType.User }));
                }

                // Built from a plain list first, so the bound view receives one finished
                // collection rather than one change per folder.
                BackupItemsList = new ObservableCollection<BackupStatusItem>(backupItems);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// The command parameter is used as the folder path; a parameter that is not a string
        /// reaches DeleteBackupPath as null.
        /// </summary>
        private void DeleteBackupPath(object parameter)
        {
            // Only an explicit Yes deletes the folder and rebuilds the list; No is passed as the
            // default result.
            if (_view.ShowMessageBox("Are you sure want to remove folder from backup?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                _backupDBService.DeleteBackupPath(parameter as string);
                Initialize();
            }

        }



        private void ChangeUserBackupDriveCommandExecute(object obj)
        {
            // Copies the bound toggle into the shared configuration instance.
            SettingsBase<Configuration>.Instance.UpdateSettings(config =>
            {
                config.IsEnableUserBackupDrive = IsEnableUserBackupDrive;
                return true;
            });
            // Asks the current folder view to refresh without loading from the backend, so the
            // drive change shows there.
            _messenger.Send(new RefreshCurrentFolderMessage() { IsLoadFromBackend = false });
        }
    }
}
