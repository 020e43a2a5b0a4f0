/*
 * Pastes clipboard content into a folder of the app's storage. ExecuteAsync reads a parameter
 * list. Files copied in Windows go to the upload helper as an upload task. The app's own copied or
 * cut items go to the file activity handler as a single copy/move item. UploadFilesFromOutlook
 * writes in-memory streams to files on disk and, when online, passes those files to the same
 * upload helper.
 */
using GalsaRio.PostSharp.Aspects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Sync.Interfaces;
using Autofac;
using GalsaRio.Log;
using FolderItem = DorviVio.Windows.FileActivity.ViewModel.Main.FolderItem;
using CommonService = DorviVio.Windows.Common.Services.CommonService;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using StorageItem = DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class PasteCommand : WaitableFilesViewModelCommand
    {
        #region Variables

        private readonly IIsOnlineProvider isOnlineProvider;

        private readonly UploadFileHelper _uploadFileHelper;
        private readonly IFileActivityHandler _fileActivityHandler;
        private readonly ShareSoapHandler _shareSoapHandler;
        private readonly ILoginStatusProvider _loginStatusProvider;
        public event EventHandler CanExecuteChanged;

        #endregion
        
        /// <summary>
        /// The base constructor receives the online provider through an "as" cast, so it gets null
        /// if the provider does not implement IWaitableFilesViewModel.
        /// </summary>
        public PasteCommand(ShareSoapHandler shareSoapHandler, ILoginStatusProvider loginStatusProvider, IIsOnlineProvider isOnlineProvider, IView view, IFileActivityHandler fileActivityHandler, ILifetimeScope resolver)
            :base(isOnlineProvider as IWaitableFilesViewModel)
        {
            
            _shareSoapHandler = shareSoapHandler;
            _loginStatusProvider = loginStatusProvider;
            _fileActivityHandler = fileActivityHandler;
            this.isOnlineProvider = isOnlineProvider;
            
            // Autofac builds the helper from the scope, with the given view supplied as its IView
            // constructor argument.
            _uploadFileHelper = resolver.Resolve<UploadFileHelper>(new TypedParameter(typeof(IView), view));
        }

        #region Commands
        /// <summary>
        /// Always true, so the checks for backup drives, running copies and empty clipboards all
        /// happen inside ExecuteAsync.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The parameter holds the app's clipboard item, the target folder and, third, whether the
        /// current drive is a backup drive (nothing is pasted there). Files copied in Windows are
        /// uploaded; the app's own copied or cut items go to one copy/move activity, after the
        /// overwrite check. One copy or move runs at a time.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            var args = parameter as IList<object>;
            var clipboardItem = args?.Count > 0 ? args[0] as ClipboardItem : null;
            var folderItem = args?.Count > 1 ? args[1] as FolderItem : null;
            // A missing or wrongly typed entry ends the call. The backup flag only counts when a
            // third entry exists and is the boolean true.
            if (clipboardItem == null || folderItem == null || (args.Count > 2 && args[2] is bool isBackup && isBackup))
            {
                return;
            }

            // Windows clipboard data takes precedence, so the app's own items are ignored while it
            // holds data.
            if (clipboardItem.IsSystemClipboardHasData)
            {
                // If the clipboard holds no file list (for example, only text), the list is empty
                // and the method still returns, so nothing is pasted.
                var localFiles = Clipboard.GetFileDropList().Cast<string>().ToList();
                if (localFiles.Count > 0)
                {
                    await _uploadFileHelper.CreateUploadFilesTask(folderItem, localFiles);
                }
                return;
            }

            // Any unfinished copy/move item in the queue blocks a new one, whether it was a copy
            // or a move.
            if (_fileActivityHandler.QueueItems.Any(i => i is CopyMoveFileActivityItem && !i.IsFinished))
            {
                View?.ShowMessageBox(sStringAnotherCopyMoveInProgress, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var files = clipboardItem.Items.ToList();
            var sharedFiles = clipboardItem.SharedItems.ToList();
            if (files.Count > 0)
            {
                // The helper's result is treated below as possibly null or empty, and only that
                // result is queued.
                files = _uploadFileHelper.CheckOverwriteExistingFiles(folderItem, files);
            }

            // Ends when neither own files nor shared files are left to paste.
            if ((files == null || files.Count == 0) && sharedFiles.Count == 0)
            {
                return;
            }

            var isMove = clipboardItem.Mode == ClipboardMode.Cut;
            // Empty lists become null. IsSameStorage is false when only shared files are pasted.
            // For two files where one has a Root other than the destination's, it is also false.
            var copyMoveItem = new CopyMoveFileActivityItem
            {
                Files = files?.Count > 0 ? files : null,
                SharedFiles = sharedFiles.Count > 0 ? sharedFiles : null,
                DestinationFolder = folderItem,
                IsMove = isMove,
                IsSameStorage = files?.Count > 0 && files.All(f => f.Root == folderItem.Root),
                IsOnlineProvider = isOnlineProvider,
                Action = FileActivityAction.CopyMove
            };
            _fileActivityHandler.AddToQueue(copyMoveItem);

            // Cut items are pasted once.
            if (isMove)
            {
                // Clearing happens after queuing. A copy keeps its items, so they can be pasted
                // again.
                clipboardItem.Items.Clear();
                clipboardItem.SharedItems.Clear();
            }
        }

        [LogException(PropagateException = true)]
        public async Task UploadFilesFromOutlook(FolderItem folderItem, string[] files, MemoryStream[] data, bool isOnline)
        {
            // Logs -1 as the count when an array is null.
            Logger.Info($"files: {files?.Length ?? -1}: {(files != null ? string.Join(", ", files) : "")}; data: {data?.Length ?? -1}");

            string[] filesToUpload = null;
            try
            {
                // Each name needs exactly one stream. On early return, filesToUpload is still
                // null, so the finally block uploads nothing.
                if (files == null || files.Length == 0 ||
                    data == null || data.Length != files.Length)
                    return;

                // Disk writes run on the thread pool.
                await Task.Run(() =>
                {
                    // Online, each call writes to a new uniquely named temp folder. Offline, files
                    // go straight into the folder's local path under the root, and nothing is
                    // uploaded.
                    string folderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    if (!isOnline)
                        folderPath = Path.Combine(CommonService.Instance.RootPath, folderItem.RelativePath);
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);

                    filesToUpload = new string[files.Length];
                    for (var i = 0; i < data.Length; i++)
                    {
                        // Only the file name part is kept. Because FileMode.Create truncates, two
                        // entries with the same name leave only the last one's data.
                        var destFile = Path.Combine(folderPath, Path.GetFileName(files[i]));
                        var fileStream = new FileStream(destFile, FileMode.Create, FileAccess.Write);
                        try
                        {
                            // CopyTo copies from each stream's current position, not necessarily
                            // from its start.
                            data[i].CopyTo(fileStream);
                        }
                        finally
                        {
                            // Flush and Close errors are swallowed, so only a failure in CopyTo
                            // leaves the loop.
                            try
                            {
                                fileStream.Flush();
                            }
                            catch
                            {
                            }

                            try
                            {
                                fileStream.Close();
                            }
                            catch
                            {
                            }
                        }

                        // A path is recorded only after its data was written.
                        filesToUpload[i] = destFile;
                    }
                });
            }
            finally
            {
                // The upload starts only online, and only once the array was allocated after the
                // input checks passed.
                if (isOnline && filesToUpload != null && filesToUpload.Length > 0)
                    await _uploadFileHelper.CreateUploadFilesTask(folderItem, filesToUpload, true);
            }
        }


        /// <summary>
        /// Looked up on each use. It is null if the resource is missing or is not a string.
        /// </summary>
        private static string sStringAnotherCopyMoveInProgress => Application.Current.Resources["StringAnotherCopyMoveInProgress"] as string;

        #endregion
    }
}
