/*
 * Adapts the generic file download command to shared-file entries, where each selected object is
 * expected to be a SharedFileItem. StorageItemOf yields the wrapped file, and
 * CreateFileActivityitem builds a SharedFileActivityItem with its local path and queued actions.
 * Folders get a Zip action ahead of the requested one. Construction and execution defer to
 * DownloadFilesCommand.
 */
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Sync.Interfaces;
using System.Threading.Tasks;
using DorviVio.Windows.Explorer.Interfaces;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands.SharedFiles
{
    public class DownloadSharedFilesCommand : DownloadFilesCommand
    {
        /// <summary>
        /// Unless the caller overrides it, the post-action is the bitwise union of the Delete and
        /// Download flags, passed to the base unchanged.
        /// </summary>
        public DownloadSharedFilesCommand(IFileActivityHandler fileActivityHandler, IWaitableViewModel filesWindow,
            FileActivityAction postAction =
                FileActivityAction.Delete |
                FileActivityAction.Download) : base(fileActivityHandler, filesWindow, postAction)
        {
        }

        /// <summary>
        /// The override adds only the Log aspect around the base execution.
        /// </summary>
        [Log()]
        public override async Task ExecuteAsync(object parameter)
        {
            // Because of ConfigureAwait(false), any code added after this await may resume off the
            // UI thread.
            await base.ExecuteAsync(parameter).ConfigureAwait(false);
        }

        /// <summary>
        /// A shared item is named and checked (folder or not) by its file.
        /// </summary>
        protected override StorageItem StorageItemOf(object selected) => (selected as SharedFileItem)?.File;

        /// <summary>
        /// Returns null for a null shared item; folders also get Zip before the
        /// requested action is added.
        /// </summary>
        protected override FileActivityItem CreateFileActivityitem(object selected, string localPath, FileActivityAction action)
        {
            var sharedItem = selected as SharedFileItem;
            if (sharedItem != null)
            {
                var fileActivityItem =
                    new SharedFileActivityItem(sharedItem) { LocalPath = localPath };

                if (sharedItem.IsFolder)
                {
                    // For a folder with action Download, the item ends up holding Zip first and
                    // then Download.
                    fileActivityItem.AddAction(FileActivityAction.Zip);
                }

                fileActivityItem.AddAction(action);

                return fileActivityItem;
            }

            // Any selection that is not a SharedFileItem, not just a null one, yields null.
            return null;
        }
    }
}
