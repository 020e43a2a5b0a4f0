/*
 * Handles the Sync Now action. It refuses to start while any sync task is running. Given items, it
 * finds the folder that holds each one and writes a force-sync flag for that folder's URL into the
 * downloads database, once per URL. It then queues one sync item per distinct folder, using a
 * drive task for roots and a folder task otherwise. Given no items, it restarts the named main
 * sync timer and broadcasts a SyncNowMessage.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DorviVio.Windows.Common;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Desktop.ApiClient;
using Microsoft.Win32;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Starts an immediate sync. With selected items, it marks their folders for forced sync and
    /// queues them. With none, it restarts the main sync timer and broadcasts a SyncNowMessage.
    /// </summary>
    public class SyncNowCommand : ICommand
    {
        IFileActivityHandler _fileActivityHandler;
        IDbContextHelper _dbContextHelper;
        IMessenger _messenger;
        /// <summary>
        /// The lifetime scope is used only to resolve the "MainSyncTimer" when no items are given.
        /// </summary>
        ILifetimeScope _resolver;

        public SyncNowCommandMode Mode { get; set; }

        public SyncNowCommand(ILifetimeScope resolver, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, IMessenger messenger)
        {
            _fileActivityHandler = fileActivityHandler;
            _dbContextHelper = dbContextHelper;
            _messenger = messenger;
            _resolver = resolver;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A running sync blocks a new one; the user gets an informational message box and
            // nothing is queued or restarted.
            if (_fileActivityHandler.IsAnySyncTaskRunning)
            {
                System.Windows.MessageBox.Show("Sync is already running. Please wait until the current sync is finished before clicking Sync Now again.", MessageBoxEs.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            // Accepts either a list of items or a single FolderItem. The list is copied, so
            // changes to the caller's collection cannot affect the loop. Any other parameter
            // leaves storageItems null and falls through to the timer restart.
            List<object> storageItems = null;
            var sourceItems = parameter as IList<object>;
            var folderItem = parameter as FolderItem;
            if (sourceItems != null)
            {
                storageItems = new List<object>(sourceItems);
            }
            else if (folderItem != null)
            {
                storageItems = new List<object>(new FolderItem[] { folderItem });
            }
            if (storageItems != null && storageItems.Count > 0)
            {
                // SyncNow button click behavior
                var db = _dbContextHelper.DownloadsDb();
                var folderUrls = new List<string>();
                var changedDrives = new Dictionary<string, FolderItem>();
                // Every element must be a StorageItem, because the foreach casts each one.
                foreach (StorageItem f in storageItems)
                {
                    // A file is replaced by its parent folder, so syncing a file syncs the folder
                    // that contains it.
                    FolderItem fi = f as FolderItem ?? f.Parent;
                    if (fi != null)
                    {
                        var root = f.Root;
                        if (root != null && root.StorageInfo != null)
                        {
                            // The force-sync flag is written only for folders whose URL lies under
                            // the item's root URL.
                            if (fi.FileUrl.StartsWith(root.FileUrl))
                            {
                                // The root folder itself is stored under its storage URL rather
                                // than its file URL, so drive-level settings use the storage
                                // address.
                                var url = fi != root ? fi.FileUrl : root.StorageInfo.Url;
                                // folderUrls makes sure each folder's settings are created or
                                // updated only once, even when many selected items share a folder.
                                if (!folderUrls.Contains(url))
                                {
                                    folderUrls.Add(url);
                                    // This is an upsert: a new settings row with IsForceSync when
                                    // none exists for the URL, otherwise only that flag is set on
                                    // the existing row.
                                    var settings = db.FindOneFolderSettingsByUrl(url);
                                    if (settings == null)
                                        db.AddFolderSettings(new FolderSettings
                                        {
                                            FolderUrl = url,
                                            IsForceSync = true
                                        });
                                    else
                                        db.UpdateFolderSettings(settings, fs => fs.IsForceSync = true);
                                }
                            }

                            // Items are grouped by folder URL, so for example three files in one
                            // folder produce a single queued task. This happens even when the
                            // prefix check above fails, as long as the root has StorageInfo.
                            if (!changedDrives.ContainsKey(fi.FileUrl))
                                changedDrives.Add(fi.FileUrl, fi);
                        }
                    }
                }

                changedDrives.Values.ToList().ForEach(f =>
                {
                    // A RootItem is synced as a whole drive; any other folder gets a folder-level
                    // task.
                    var taskType = f is RootItem ? typeof(DriveSyncTask) : typeof(FolderSyncTask);
                    _fileActivityHandler.AddToQueue(new FileActivitySyncItem(taskType, f));
                });
                // Returning here keeps the item path from also restarting the global timer.
                return;
            }
            // Reached only when no items were supplied: stopping then starting the main sync timer
            // runs its sync at once, as the settings' Start sync does.
            var syncTimer = _resolver.ResolveNamed<ITimer>("MainSyncTimer");
            syncTimer.Stop();
            syncTimer.Start();
            // Other parts of the program are told about the manual sync after the timer has been
            // restarted.
            _messenger.Send(new SyncNowMessage());
        }
    }
}
