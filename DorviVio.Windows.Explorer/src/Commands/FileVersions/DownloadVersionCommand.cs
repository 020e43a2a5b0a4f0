/*
 * Downloads versions picked in a file's versions list by reusing the main download command.
 * Destination dialogs, overwrite prompts and queueing all come from the base class, and only the
 * mapping of a VersionItem to a storage item carrying that version's number, size and modified
 * time is replaced.
 */
using GalsaRio.PostSharp.Aspects;
using System.Threading.Tasks;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Commands.FileVersions
{
    public class DownloadVersionCommand : DownloadFilesCommand
    {
        /// <summary>
        /// postAction defaults to Download; Open, Preview or WebEdit change the base flow exactly
        /// as they do for ordinary files.
        /// </summary>
        public DownloadVersionCommand(
            Sync.Interfaces.IFileActivityHandler fileActivityHandler,
            Interfaces.IWaitableViewModel viewModel,
            FileActivityAction postAction = FileActivityAction.Download)
            : base(fileActivityHandler, viewModel, postAction)
        {
        }

        [Metric, MethodAction, LogTime, LogException(Category = LogCategories.Lifecycle)]
        public override async Task ExecuteAsync(object parameter)
        {
            await base.ExecuteAsync(parameter);
        }

        /// <summary>
        /// A version in the grid stands for its file at that version: the download task asks the
        /// server for the StorageItem's Version.
        /// </summary>
        protected override StorageItem StorageItemOf(object selected) => selected is VersionItem version
            ? new FileItem(version.File.Title) { Parent = version.File.Parent, FileUrl = version.File.FileUrl, Version = version.VersionNo, Size = version.Size, Modified = version.Modified }
            : base.StorageItemOf(selected);
    }
}
