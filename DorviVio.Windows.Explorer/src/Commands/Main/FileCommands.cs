/*
 * Holds two commands for the main window: adding folders to the backup path list, and starting a
 * sync trace for a drive root. AddToBackupCommand takes folder paths from its parameter or from a
 * folder picker shown on the UI dispatcher. It stores them through BackupDbService, broadcasts a
 * BackupMessage and then reports the result in a message box. SyncTraceCommand turns a RootItem
 * into a DriveEntity and sends it as a StartSyncTraceMessage over the messenger.
 */
using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.UI.Support.Entity;
using DorviVio.Desktop.UI.Support.Message;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Log;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using NLog.Fluent;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Animation;
using DorviVio.Windows.Common;
using System.Windows.Shell;
namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Always enabled; stores the chosen folders as backup paths and tells messenger subscribers
    /// that paths were added.
    /// </summary>
    public class AddToBackupCommand : ICommand
    {
        private IView _view;
        private BackupDbService _backupDBService;
        private IMessenger _messenger;
        private Dispatcher _dispatcher;

        public AddToBackupCommand(IView view, IMessenger messenger, Dispatcher dispatcher, BackupDbService backupDBService)
        {
            _view = view;
            _dispatcher = dispatcher;
            _messenger = messenger;
            _backupDBService = backupDBService;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// A List&lt;string&gt; parameter is used as is. Any other parameter, including null, opens
        /// the folder picker instead.
        /// </summary>
        public void Execute(object parameter)
        {
            List<string> paths = null;

            string message = string.Empty;

            try
            {
                if (parameter is List<string> p)
                {
                    paths = p;
                }
                else
                {
                    // Invoke is synchronous, so paths has its final value before the check below.
                    // If the dialog is cancelled, paths stays null and the command ends quietly.
                    _dispatcher.Invoke(() =>
                    {
                        using (CommonOpenFileDialog dlg = new CommonOpenFileDialog("Select folder(s) for backup"))
                        {
                            // The picker starts in the user's Personal folder and allows more than
                            // one folder to be chosen.
                            dlg.DefaultDirectory = Environment .GetFolderPath(Environment.SpecialFolder.Personal );
                            dlg.AllowNonFileSystemItems = true;
                            dlg.IsFolderPicker = true;
                            dlg.EnsureFileExists = true;
                            dlg.ShowPlacesList = true;
                            dlg.Multiselect = true;

                            if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
                            {
                                paths = dlg.FileNames.ToList();
                            }
                        }
                    });
                }

                // An empty list from the parameter is treated like a cancelled dialog: nothing is
                // stored or shown.
                if (paths != null && paths.Count > 0)
                {
                    _backupDBService.AddBackupPaths(paths);
                    // The message is only sent after AddBackupPaths returns without throwing, so a
                    // failed store reaches the catch block without any broadcast.
                    _messenger.Send(new BackupMessage { BackupAction = BackupAction.AddToBackup });
                    message = $"Folder(s) successfully added to Backup paths: {string.Join(",", paths)}";

                    // The null-conditional call skips the message box when no view was injected.
                    _view?.ShowMessageBox(message, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                }
            }
            catch (Exception ex)
            {
                message = $"Failed add folder(s) to Backup paths: {string.Join(",", paths)}; error: {ex.Message}";
                _view?.ShowMessageBox(message, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }
    }

    /// <summary>
    /// Starts a sync trace for the drive behind a root item in the tree.
    /// </summary>
    public class SyncTraceCommand : ICommand
    {
        private IMessenger _messenger;
        private IDbContextHelper _dbContextHelper;

        public SyncTraceCommand(IMessenger messenger, IDbContextHelper dbContextHelper)
        {
            _messenger = messenger;
            _dbContextHelper = dbContextHelper;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Any parameter that is not a RootItem becomes null here and is handled by the check
            // below.
            RootItem root = parameter as RootItem;

            // This returns both for a missing root and for a root without StorageInfo, since no
            // drive id can be derived in either case.
            if(root?.StorageInfo == null)
            {
                return;
            }

            // The drive id comes from the root's StorageInfo, and the entity name is the root's
            // display title.
            _messenger.Send(new StartSyncTraceMessage(new DriveEntity { Id = root.StorageInfo.GetDriveId() , Name = root.Title}));
        }
    }
}
