using System;
using System.IO;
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

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Saves pasted mail attachments to disk and, when online, hands them to the upload helper for
    /// the chosen remote folder.
    /// </summary>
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
        /// The base command receives the online provider cast to IWaitableFilesViewModel; if it
        /// does not implement that interface, the base gets null.
        /// </summary>
        public PasteCommand(ShareSoapHandler shareSoapHandler, ILoginStatusProvider loginStatusProvider, IIsOnlineProvider isOnlineProvider, IView view, IFileActivityHandler fileActivityHandler, ILifetimeScope resolver)
            :base(isOnlineProvider as IWaitableFilesViewModel)
        {
            
            _shareSoapHandler = shareSoapHandler;
            _loginStatusProvider = loginStatusProvider;
            _fileActivityHandler = fileActivityHandler;
            this.isOnlineProvider = isOnlineProvider;
            
            // The upload helper is resolved with the given view as its IView parameter, so each
            // command gets its own helper bound to that view.
            _uploadFileHelper = resolver.Resolve<UploadFileHelper>(new TypedParameter(typeof(IView), view));
        }

        #region Commands
        public bool CanExecute(object parameter)
        {
            return true;
        }

        #endregion

        #region Methods

        [LogException(PropagateException = true)]
        public async Task UploadFilesFromOutlook(FolderItem folderItem, string[] files, MemoryStream[] data, bool isOnline)
        {
            Logger.Info($"files: {files?.Length ?? -1}: {(files != null ? string.Join(", ", files) : "")}; data: {data?.Length ?? -1}");

            string[] filesToUpload = null;
            try
            {
                // Names and streams are paired by index, so a missing, empty or mismatched pair of
                // arrays saves and uploads nothing.
                if (files == null || files.Length == 0 ||
                    data == null || data.Length != files.Length)
                    return;

                await Task.Run(() =>
                {
                    // Online, files go to a fresh GUID-named temp folder so same-named attachments
                    // from separate pastes never collide.
                    string folderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    // Offline, files are written straight into the local sync folder for this
                    // item, so sync picks them up later.
                    if (!isOnline)
                        folderPath = Path.Combine(CommonService.Instance.RootPath, folderItem.RelativePath);
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);

                    filesToUpload = new string[files.Length];
                    for (var i = 0; i < data.Length; i++)
                    {
                        // Only the file name is kept from each entry, so any path in the
                        // attachment name cannot move the file outside the target folder.
                        var destFile = Path.Combine(folderPath, Path.GetFileName(files[i]));
                        // FileMode.Create overwrites an existing file of the same name in that
                        // folder.
                        var fileStream = new FileStream(destFile, FileMode.Create, FileAccess.Write);
                        try
                        {
                            data[i].CopyTo(fileStream);
                        }
                        finally
                        {
                            // Flush and close failures are swallowed, so a partly written file can
                            // still be recorded and uploaded.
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

                        filesToUpload[i] = destFile;
                    }
                });
            }
            finally
            {
                // Upload runs in finally, so it also happens when writing a later file throws;
                // only files written before the failure have non-null entries in the array.
                if (isOnline && filesToUpload != null && filesToUpload.Length > 0)
                    await _uploadFileHelper.CreateUploadFilesTask(folderItem, filesToUpload, true);
            }
        }


        private static string sStringAnotherCopyMoveInProgress => Application.Current.Resources["StringAnotherCopyMoveInProgress"] as string;

        #endregion
    }
}
