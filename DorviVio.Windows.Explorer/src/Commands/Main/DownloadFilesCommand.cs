/*
 * Turns a selection of list entries into queued file activity items. ExecuteAsync either queues
 * previews and web edits at once with an empty local path, or asks for a destination: a save
 * dialog for one entry, a folder picker for several. It then works out each destination, asks
 * before overwriting existing files, and hands the list to the handler's AddToQueue on a worker
 * thread. StorageItemOf and CreateFileActivityitem are virtual hooks that every entry passes
 * through, so subclasses can map their own entries.
 */
using GalsaRio.PostSharp.Aspects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Lets the user pick a destination, confirms overwrites, then queues the selected items with
    /// the file activity handler; a preview or a web edit is queued with no destination asked.
    /// </summary>
    public class DownloadFilesCommand : WaitableViewModelCommand
    {
        /// <summary>
        /// Every call on the handler goes through ?., so a null handler means nothing is queued.
        /// </summary>
        protected Sync.Interfaces.IFileActivityHandler _fileActivityHandler;
        private IIsOnlineProvider _isOnlineProvider;

        /// <summary>
        /// Fixed at construction; the three properties below read it to choose the flow.
        /// </summary>
        private FileActivityAction _postAction;

        protected bool openFileAfterDownload => FileActivityAction.Open == _postAction;
        protected bool viewFileAfterDownload => FileActivityAction.Preview == _postAction;

        private bool webEditAfterDownload => FileActivityAction.WebEdit == _postAction;

        public DownloadFilesCommand(
            Sync.Interfaces.IFileActivityHandler fileActivityHandler,
            IWaitableViewModel filesWindow,
            FileActivityAction postAction = FileActivityAction.Download)
            : base(filesWindow)
        {
            _fileActivityHandler = fileActivityHandler;
            _postAction = postAction;
        }

        [Metric, MethodAction, LogTime, LogException(Category = LogCategories.Lifecycle)]
        public override async Task ExecuteAsync(object parameter)
        {
            // The selection must arrive as an IList<object>; any other parameter type, or an empty
            // list, makes the command do nothing.
            var selectedItems = parameter as IList<object>;
            if (selectedItems == null || selectedItems.Count == 0) return;

            // A preview or a web edit asks for no destination: their tasks pick their own local
            // path under the temp folder (an empty one is what they fill in).
            if (viewFileAfterDownload || webEditAfterDownload)
            {
                // Entries that map to no storage item come back null and are filtered out before
                // AddToQueue.
                await Task.Run(() => _fileActivityHandler?.AddToQueue(selectedItems.Select(s => CreateFileActivityitem(s, string.Empty, _postAction)).Where(item => item != null).ToList()));
                return;
            }

            CommonFileDialog dlg;
            // One entry gets a save dialog prefilled with its title, so the user can rename it.
            // Several entries get a folder picker, and each keeps its own title inside that
            // folder.
            if (selectedItems.Count == 1)
            {
                dlg = new CommonSaveFileDialog { DefaultFileName = StorageItemOf(selectedItems[0])?.Title };
            }
            else
            {
                dlg = new CommonOpenFileDialog { IsFolderPicker = true };
            }

            // Cancelling ends the command here, before any work is scheduled.
            if (dlg.ShowDialog() != CommonFileDialogResult.Ok) return;

            // The file checks and queueing run off the UI thread; only the overwrite prompt is
            // marshalled back to it below.
            await Task.Run(async () =>
            {
                List<FileActivityItem> downloads = new List<FileActivityItem>();
                // Download-and-open is passed on; a preview or a web edit never comes here.
                var action = openFileAfterDownload ? FileActivityAction.Open : FileActivityAction.Download;

                if (selectedItems.Count == 1)
                {
                    var item = StorageItemOf(selectedItems[0]);
                    var fileName = dlg.FileName;

                    var newFileExt = Path.GetExtension(fileName);
                    var itemFileExt = Path.GetExtension(item.Title);

                    // If the typed name has no extension, the item's own is appended, so report
                    // chosen for report.pdf becomes report.pdf. A name the user gave an extension
                    // keeps it.
                    if (string.IsNullOrEmpty(newFileExt) && !string.IsNullOrEmpty(itemFileExt))
                    {
                        fileName += itemFileExt;
                    }

                    downloads.Add(CreateFileActivityitem(selectedItems[0], fileName, action));
                }
                else
                {
                    var itemsWillBeOverride = new List<StorageItem>();

                    foreach (var si in selectedItems)
                    {
                        var item = StorageItemOf(si);
                        var destName = Path.Combine(dlg.FileName, item.Title);
                        // A folder is saved as a zip archive, so Photos becomes Photos.zip, while
                        // a folder already titled backup.zip keeps its name. The existence check
                        // must test this final name.
                        if (item.IsFolder && !item.Title.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            destName += ".zip";
                        }

                        if (File.Exists(destName))
                        {
                            itemsWillBeOverride.Add(item);
                        }
                    }

                    if (itemsWillBeOverride.Count > 0)
                    {
                        MessageBoxResult rc = MessageBoxResult.No;
                        var ower = new List<object>(itemsWillBeOverride);
                        string subMsg = "";
                        // Caps the listing: with 12 conflicts, the first 9 are listed, then an
                        // ellipsis and the 12th, while the count in the text stays 12. Exactly 10
                        // conflicts are all listed.
                        if (ower.Count > 10)
                        {
                            ower = ower.Take(9).ToList();
                            // This is the last conflicting item, not the last selected entry.
                            var item = itemsWillBeOverride[itemsWillBeOverride.Count - 1];
                            // Folder titles are marked with a trailing slash here and in the full
                            // list below.
                            subMsg = string.Format("\n...\n - {0}", item.Title + (item is FolderItem ? "/" : ""));
                        }

                        string msg = null;
                        if (ower.Count == 1)
                        {
                            msg = string.Format("Are you sure to overwrite file - {0}", (ower[0] as StorageItem).Title);
                        }
                        else
                        {
                            msg = string.Format("Are you sure to overwrite {0} files: \n - {1}{2}", itemsWillBeOverride.Count, string.Join("\n - ", ower.ToList().ConvertAll<string>(s => (s as StorageItem).Title + (s is FolderItem ? "/" : ""))), subMsg);
                        }

                        // The message box is UI work, so it runs on the dispatcher thread and is
                        // awaited before rc is read.
                        await Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            rc = View.ShowMessageBox(msg, MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                        });
                        // Any answer but Yes abandons the whole batch, so even entries without a
                        // conflict are not queued.
                        if (rc != MessageBoxResult.Yes) return;
                    }

                    foreach (var item in selectedItems)
                    {
                        // Destinations are rebuilt with the same rule as the conflict check, so
                        // the names the user confirmed are the ones used.
                        var dest = Path.Combine(dlg.FileName, StorageItemOf(item).Title);
                        if (StorageItemOf(item).IsFolder && !StorageItemOf(item).Title.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            dest += ".zip";
                        }

                        // The action is Open when the command was built for download-and-open, and
                        // Download otherwise.
                        downloads.Add(CreateFileActivityitem(item, dest, action));
                    }
                }

                // Drops entries that CreateFileActivityitem could not map to a storage item.
                downloads.RemoveAll(item => item == null);
                // The single-entry and multi-entry paths both end here with one AddToQueue call
                // for the whole list.
                _fileActivityHandler?.AddToQueue(downloads);
            });
        }

        /// <summary>
        /// The storage item a selected entry stands for (its title names the download); commands
        /// whose lists hold other entries (shared items, versions) map them here.
        /// </summary>
        protected virtual StorageItem StorageItemOf(object selected) => selected as StorageItem;

        /// <summary>
        /// Returns null for a null item; folders also get Zip so their contents are
        /// fetched.
        /// </summary>
        protected virtual FileActivityItem CreateFileActivityitem(object selected, string localPath, FileActivityAction action)
        {
            var storageItem = StorageItemOf(selected);
            if (storageItem != null)
            {
                var item = new FileActivityItem(storageItem) { LocalPath = localPath };
                // Zip is added ahead of the caller's action, so a folder carries both actions in
                // that order.
                if (storageItem.IsFolder)
                {
                    item.AddAction(FileActivityAction.Zip);
                }

                item.AddAction(action);
                return item;
            }

            // The entry is not a storage item, so callers filter this null out before queueing.
            return null;
        }
    }
}
