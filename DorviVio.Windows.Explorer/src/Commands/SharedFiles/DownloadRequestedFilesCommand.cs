using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.SharedFiles
{
    /// <summary>
    /// Downloads the selected items of the file requests panel (requests or the files uploaded to
    /// one) to a path picked in a save dialog, queuing the work on the file activity handler.
    /// </summary>
    public class DownloadRequestedFilesCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        bool openFileAfterDownload;

        public DownloadRequestedFilesCommand()
        {

        }

        public DownloadRequestedFilesCommand(bool openFileAfterDownload)
        {
            this.openFileAfterDownload = openFileAfterDownload;
        }

        public bool CanExecute(object parameter)
        {
            // Always executable; CanExecuteChanged is never raised.
            return true;
        }

        public void Execute(object parameter)
        {
            IList<object> files = parameter as IList<object>;
            SharedFileItem file = parameter as SharedFileItem;

            if ((null == files || 0 == files.Count) && null == file)
            {
                return;
            }

            if (null != file)
            {
                files = new List<Object>() { file };
            }
            else
            {
                // With a list, the first entry supplies the dialog's default name and is the item
                // queued for download.
                file = files[0] as SharedFileItem;
            }

            CommonFileDialog dialog = new CommonSaveFileDialog();
            dialog.Title = "Choose folder/file to download";
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dialog.ShowPlacesList = true;
            dialog.EnsurePathExists = true;
            dialog.EnsureFileExists = false;

            dialog.DefaultFileName = file?.File?.Title;
            // Folders download as archives, so ".zip" is appended unless already present, e.g.
            // "Reports" becomes "Reports.zip". A null title here would throw.
            if (file.IsFolder && !dialog.DefaultFileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                dialog.DefaultFileName += ".zip";
            }
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // All selected ids, comma-separated, are written into the first item's ShareId, so
                // one activity item carries the whole selection; this changes that item in place.
                var selectedItems = files.Select(i => (i as SharedFileItem).ShareId);
                var fileIds = string.Join(",", selectedItems);
                file.ShareId = fileIds;

                DorviVio.Windows.Explorer.App.Instance.FileActivityHandler.AddToQueue(CreateFileActivityItem(file, dialog.FileName));
            }
        }

        /// <summary>
        /// The item queued for the selection: a file uploaded to a request is downloaded from its
        /// request (DownloadRequestedFileTask); requests (folders) are zipped on the server first,
        /// then their zip is downloaded as a shared item's.
        /// </summary>
        protected SharedFileActivityItem CreateFileActivityItem(SharedFileItem file, string localPath)
        {
            SharedFileActivityItem fileActivityItem = file.IsFolder ? new SharedFileActivityItem(file) : new RequestedFileActivityItem(file);
            fileActivityItem.LocalPath = localPath;

            if (file.IsFolder)
            {
                fileActivityItem.AddAction(FileActivityAction.Zip);
            }
            var action = openFileAfterDownload ? FileActivityAction.Open : FileActivityAction.Download;
            fileActivityItem.AddAction(action);

            return fileActivityItem;
        }
    }
}
