/*
 * Turns a set of local paths bound for a storage folder into queued upload activities, asking the
 * user on the UI thread along the way. CreateUploadFilesTask may first show a configurable notice,
 * then offer the default document tags or a tag-picking dialog, then asks before overwriting
 * same-named files; cancelling any of these stops the upload. UploadFilesToFolder walks files and
 * directories recursively into FileActivityItem objects, which are reversed and handed to the
 * application's activity queue off the UI thread. A second CheckOverwriteExistingFiles overload
 * filters a StorageItem list through an overwrite dialog.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class UploadFileHelper
    {
        private Interfaces.IView _view;
        /// <summary>
        /// Dialogs are run through this dispatcher with synchronous Invoke, so
        /// CreateUploadFilesTask blocks until each dialog closes and can read its result
        /// afterwards.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        private ILifetimeScope _resolver;
        private SyncCommonService _syncCommonService;
        
        public UploadFileHelper(Interfaces.IView view, SyncCommonService syncCommonService, System.Windows.Threading.Dispatcher dispatcher, ILifetimeScope resolver)
        {
            _view = view;
            _dispatcher = dispatcher;
            _syncCommonService = syncCommonService;
            _resolver = resolver;
        }

        /// <summary>
        /// dlgResult carries the outcome of each dialog stage: null means cancelled, and false
        /// means the tag dialog was dismissed. Only true lets the overwrite check and the upload go
        /// ahead, and the method returns with nothing queued whenever a stage declines.
        /// </summary>
        public async Task CreateUploadFilesTask(FolderItem folderItem, IEnumerable<string> files, bool deleteFilesAfterUpload = false)
        {
            bool? dlgResult = true;

            var uSet = SettingsBase<Configuration>.Instance.UserSettings;
            // The notice is shown only when one is configured and the user has not ticked its
            // don't-show-again box.
            if (uSet.IsUploadFileNotificationConfigured && uSet.IsShowUploadFileNotificationPopup)
            {
                // Send priority, as Invoke(Action) runs it; this overload Mono's WindowsBase has too.
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => 
                {
                    var processor = _resolver.Resolve<UploadNotificationDialogController>(
                        new NamedParameter("message", uSet.UploadFileNotification.Message),
                        new NamedParameter("footer", uSet.UploadFileNotification.FooterText)
                    );
                    var dlg = processor.CreateWindow();
                    dlg.Owner = _view.Window;
                    var dr = processor.ShowDialog();
                    var vm = dlg.DataContext as UploadNotificationDialogState;
                    // Applied whatever button was pressed, so ticking the box and then cancelling
                    // still hides the notice next time.
                    SettingsBase<Configuration>.Instance.UpdateSettings(config =>
                    {
                        config.UserSettings.IsShowUploadFileNotificationPopup = !vm.IsDontShowAgain;
                        return true;
                    });
                    // Only Cancel stops the upload; any other result leaves dlgResult true.
                    if(dr == MessageBoxResult.Cancel)
                    {
                        dlgResult = null;
                    }
                }));
            }

            if (dlgResult == true)
            {
                _ = SyncCommonService.Instance.DocumentTagCategories;
                var defTags = SyncCommonService.Instance.DocumentTagsDefault;

                // With no default tags both values stay null and the tag prompt below is skipped.
                var docTagsId = defTags?.Select(t => t.Id);
                string defTagsString = defTags != null ? string.Join(",", defTags.Select(t => t.Name)) : null;
                IEnumerable<int> cleareCategoriesId = null;

                dlgResult = true;
                // Yes keeps the default tag ids, No opens the tag dialog and its chosen ids
                // replace them, and Cancel stops the upload.
                if(SyncCommonService.Instance.IsDocumentTagsSupport && !string.IsNullOrEmpty(defTagsString))
                {
                    _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => 
                    {
                        var r = _view.ShowMessageBox(string.Format(LocaleStrings.Instance.StringTagDocuments, defTagsString), MessageBoxButton.YesNoCancel);
                        if(r == MessageBoxResult.No)
                        {
                            // The dialog receives the file paths, with null for its IList<object>
                            // argument.
                            var tagDialog = _resolver.Resolve<TagDocumentsWindow>(new TypedParameter(typeof(IList<object>), null), new TypedParameter(typeof(IEnumerable<string>), files));
                            tagDialog.Owner = _view.Window;
                            tagDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            // ShowDialog returns bool?, so closing the dialog without accepting
                            // gives false or null and stops the upload at the next check, even
                            // though the ids below are still read.
                            dlgResult = tagDialog.ShowDialog();
                            docTagsId = tagDialog.ViewModel.DocumentTagsId;
                            cleareCategoriesId = tagDialog.ViewModel.ClearCategoriesId;
                        }
                        else if(r == MessageBoxResult.Cancel)
                        {
                            dlgResult = null;
                        }
                    }));
                }

                if(dlgResult == true)
                {
                    // Runs before any item is built and checks only the top-level names against
                    // the folder's known files.
                    bool b = CheckOverwriteExistingFiles(folderItem, files);
                    if(!b)
                    {
                        return;
                    }

                    var faItems = await UploadFilesToFolder(folderItem, files, deleteFilesAfterUpload, docTagsId, cleareCategoriesId);

                    await Task.Run(() => 
                    {
                        // List.Reverse works in place, so the queue receives items last-built
                        // first: for paths [a.txt, dir] where dir holds x.txt, the order becomes
                        // dir/x.txt, then a.txt.
                        faItems.Reverse();
                        App.Instance.FileActivityHandler.AddToQueue(faItems);
                    });
                }
            }
        }

        /// <summary>
        /// Recursive. A file gives one Upload item. A directory gives items for everything
        /// under it, or a single CreateFolder item if it holds no files at any depth. Paths that
        /// are neither a file nor a directory are skipped.
        /// </summary>
        private async Task<List<FileActivityItem>> UploadFilesToFolder(FolderItem folderItem, IEnumerable<string> files,
            bool deleteFilesAfterUpload = false, IEnumerable<int> docTagsId = null, IEnumerable<int> cleareCategoriesId = null)
        {
            var result = new List<FileActivityItem>();

            // If Root or StorageInfo is null the separator is null, and child URLs are appended
            // directly to the folder URL.
            string folderUrl = folderItem.FileUrl + folderItem.Root?.StorageInfo?.PathSeparator;

            // One parameters object is shared by every Upload item created in this call.
            UploadFileParameters uploadParameters = new UploadFileParameters()
            {
                IsIgnoreSameFileContentError = true,
                DocTagsId = docTagsId?.ToList(),
                ClearCategoriesId = cleareCategoriesId?.ToList(),
            };

            foreach (var filePath in files)
            {
                // Used for both files and directories; a path ending in a separator yields an
                // empty name.
                string folderName = Path.GetFileName(filePath);
                if (File.Exists(filePath))
                {
                    FileItem newFolder = new FileItem(folderName)
                    {
                        Parent = folderItem,
                        FileUrl = folderUrl + folderName,
                    };

                    var faItem = new FileActivityItem(newFolder)
                    {
                        Action = FileActivityAction.Upload,
                        LocalPath = filePath,
                        Parameters = uploadParameters,
                    };

                    if (deleteFilesAfterUpload)
                    {
                        // The handler detaches itself when it runs, so each subscription deletes
                        // the local file at most once.
                        faItem.Finished += DeleteFileAfterUpload;
                    }

                    result.Add(faItem);
                }
                else if (Directory.Exists(filePath))
                {
                    // Files are listed before subdirectories, so a directory's own files come
                    // before items for its nested folders.
                    List<string> items = Directory.GetFiles(filePath).ToList();
                    var dirs = Directory.GetDirectories(filePath);
                    items.AddRange(dirs);

                    FolderItem _folderItem = new FolderItem(folderName)
                    {
                        Parent = folderItem,
                        FileUrl = folderUrl + folderName,
                    };

                    // The recursive call passes no tag or category ids, so items below a directory
                    // get parameters with null DocTagsId and ClearCategoriesId.
                    List<FileActivityItem> subResult = await UploadFilesToFolder(_folderItem, items, deleteFilesAfterUpload);
                    // Emptiness is judged on the whole subtree result. If A contains only an empty
                    // B, then B yields a CreateFolder item, A's result is no longer empty, and A
                    // gets no CreateFolder item of its own.
                    if (subResult.Count == 0)
                    {
                        subResult.Add(new FileActivityItem(_folderItem)
                        {
                            Action = FileActivityAction.CreateFolder,
                            LocalPath = filePath,
                        });
                    }

                    result.AddRange(subResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Exceptions from the existence check or the delete are logged as warnings and not
        /// rethrown, so a failed delete does not propagate into whatever raised Finished.
        /// </summary>
        private void DeleteFileAfterUpload(FileActivityItem faItem)
        {
            try
            {
                faItem.Finished -= DeleteFileAfterUpload;
                if(File.Exists(faItem.LocalPath))
                {
                    WinApiProvider.DeleteFile(faItem.LocalPath);
                }
            }
            catch(Exception ex)
            {
                Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Returns matching names, not full paths. Each path's file name is compared ordinally and
        /// case-sensitively with titles in folderItem.Files. Destination folders are not consulted,
        /// so a directory path matches only if a file carries its name.
        /// </summary>
        private List<string> GetExistFiles(FolderItem folderItem, IEnumerable<string> files)
        {
            List<string> result = new List<string>();
            foreach (string filePath in files)
            {
                string fileName = Path.GetFileName(filePath);
                if (folderItem.Files.FirstOrDefault(f => f.Title.Equals(fileName)) != null)
                {
                    result.Add(fileName);
                }
            }

            return result;
        }

        /// <summary>
        /// Folders are matched against Folders by Title, and files against Files by the file-name
        /// part of their Title, both with case-sensitive ordinal equality.
        /// </summary>
        private List<StorageItem> GetExistFiles(FolderItem folderItem, IEnumerable<StorageItem> items)
        {
            List<StorageItem> result = new List<StorageItem>();
            foreach (StorageItem item in items)
            {
                string itemName = string.Empty;
                if (item.IsFolder)
                {
                    itemName = item.Title;
                    if (folderItem.Folders.FirstOrDefault(f => f.Title.Equals(itemName)) != null)
                    {
                        result.Add(item);
                    }
                }
                else
                {
                    itemName = Path.GetFileName(item.Title);
                    if (folderItem.Files.FirstOrDefault(f => f.Title.Equals(itemName)) != null)
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }

        public bool CheckOverwriteExistingFiles(FolderItem folderItem, IEnumerable<string> files)
        {
            var existFiles = GetExistFiles(folderItem, files);
            if (existFiles.Count > 0)
            {
                string message = LocaleStrings.Instance.SingleFileOverwriteConfirm;
                // Long lists are cut: with 20 conflicts the message shows the first 10 names, an
                // ellipsis line, then the 20th. Lists of 15 or fewer are shown in full.
                if(existFiles.Count > 15)
                {
                    message += "\n - " + string.Join("\n - ", existFiles.Take(10));
                    message += "\n...";
                    message += "\n - " + existFiles[existFiles.Count - 1];
                }
                else
                {
                    message += "\n - " + string.Join("\n - ", existFiles);
                }
                // No is the default button; any result other than No counts as consent to
                // overwrite.
                var r = _view.ShowMessageBox(message, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (r == MessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the dialog's ItemsToProcess when conflicts exist, otherwise the same list that
        /// was passed in.
        /// </summary>
        public List<StorageItem> CheckOverwriteExistingFiles(FolderItem destFolder, List<StorageItem> storageItems)
        {
            var existFiles = GetExistFiles(destFolder, storageItems);
            if (existFiles.Count > 0)
            {
                var processor = _resolver.Resolve<FilesOverwriteDialogController>(new TypedParameter(typeof(FolderItem), destFolder), new NamedParameter("storageItems", storageItems), new NamedParameter("existItems", existFiles));
                var dlg = processor.CreateWindow();
                dlg.Owner = _view.Window;
                processor.ShowDialog();

                return (dlg.DataContext as FilesOverwriteDialogState).ItemsToProcess;
            }

            return storageItems;
        }

    }
}
