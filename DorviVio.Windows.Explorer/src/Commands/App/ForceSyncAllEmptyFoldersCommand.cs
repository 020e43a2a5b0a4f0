/*
 * Marks every synced downloaded folder that has nothing stored under it for a forced sync, then
 * starts a sync. A folder record counts as empty when no stored name starts with its name plus a
 * backslash. For such folders that are synced, IsForceSync is set on the matching FolderSettings
 * row, and the row is created if it is missing. Changes are saved even if the scan throws, and any
 * error is logged and shown in a message box.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;
using System.Windows;

namespace DorviVio.Windows.Explorer.Commands.App
{
    public class ForceSyncAllEmptyFoldersCommand : System.Windows.Input.ICommand
    {
        private IDbContextHelper _dbContextHelper;
        private SyncNowCommand _syncNowCommand;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Fetched from the helper on each access, so Execute reads it once into a local and uses
        /// that instance throughout.
        /// </summary>
        DownloadsDbContext DownloadsDb { get => _dbContextHelper.DownloadsDb(); }

        public ForceSyncAllEmptyFoldersCommand(IDbContextHelper dbContextHelper, SyncNowCommand syncNowCommand)
        {
            _dbContextHelper = dbContextHelper;
            _syncNowCommand = syncNowCommand;
        }

        public bool CanExecute(object parameter) => true;

        [Log]
        public void Execute(object parameter)
        {
            Logger.Debug(" ++ Start");
            try
            {
                Configuration settings = SettingsBase<Configuration>.Instance;

                var downloadFiles = DownloadsDb;

                var externalFolders = downloadFiles.FindAllFiles(f => f.Type == (int)EsFileType.Folder);
                try
                {
                    foreach (var dFolder in externalFolders)
                    {
                        // The trailing backslash keeps siblings that only share a prefix from
                        // counting as children: folder "A" is not matched by "AB\x".
                        var chldrn = downloadFiles.FindAllFilesStartsWith($"{dFolder.Name}\\");
                        if (chldrn.Count == 0)
                        {
                            Logger.Debug(" +++ Found empty folder - {0}, childs - {1}", dFolder.Name, chldrn.Count);
                            if (downloadFiles.FindOneSyncOptionsIsSyncedByUrl(dFolder.FileURL, true).IsSynced)
                            {
                                // First tries a storage whose URL is a prefix of the folder URL.
                                // Failing that, it tries one whose URL equals the folder URL plus
                                // the storage's path separator, which is the storage root written
                                // without its trailing separator.
                                var storage = settings.Storages.Find(s => dFolder.FileURL.StartsWith(s.Url));
                                if (storage == null)
                                    storage = settings.Storages.Find(s => $"{dFolder.FileURL}{s.PathSeparator}" == s.Url);

                                // In the root case the folder URL is one separator shorter than
                                // the storage URL, so the settings are keyed by the storage URL.
                                // Otherwise the folder's own URL is used.
                                var folderUrl = storage != null && dFolder.FileURL.Length < storage.Url.Length ? storage.Url : dFolder.FileURL;
                                var folder = downloadFiles.FindOneFolderSettingsByUrl(folderUrl);
                                if (folder != null)
                                {
                                    // Existing settings are changed in place; the SaveChanges in
                                    // finally writes both changes and additions.
                                    folder.IsForceSync = true;
                                }
                                else
                                    downloadFiles.AddFolderSettings(new FolderSettings { FolderUrl = folderUrl, IsForceSync = true, LastEventId = null });
                            }
                            else
                            {
                                Logger.Debug(" ---- Folder '{0}' NOT IN SYNC, skipping...", dFolder.Name);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if the loop throws, so flags set before a failure are still saved.
                    // The exception then reaches the outer catch and the sync is not started.
                    downloadFiles.SaveChanges();
                }

                // The sync starts only after the flags have been saved.
                _syncNowCommand.Execute(null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(ex.Message, MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
            Logger.Debug(" ++ End");
        }
    }
}
