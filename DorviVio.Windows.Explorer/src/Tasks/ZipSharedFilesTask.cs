/*
 * Asks the server to build a zip archive for a shared item and follows that operation. Upload
 * request items carry a comma-separated list of request ids and go to the file request API. Other
 * modes need one integer share id and go to the share API together with the file title and a flag
 * for shared-out mode. The output name is only the file name part of the item's LocalPath. When
 * the operation reports finished, its id is stored in the item's parameters. Otherwise progress is
 * set to 100 unless the task was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class ZipSharedFilesTask : FileActivityTask
    {
        #region Constructors

        public ZipSharedFilesTask(IShareApi shareApi, IFileRequestApi fileRequestApi, FileActivityItem item) :
            base(item)
        {
            _shareApi = shareApi;
            _fileRequestApi = fileRequestApi;
        }
        #endregion


        #region Variables
        private IShareApi _shareApi;
        private IFileRequestApi _fileRequestApi;
        #endregion

        #region Functions
        protected override void Process()
        {
            Item.Status = FileActivityStatus.Processing;
            Item.ProgressPercent = 0;

            var sharedItem = Item as SharedFileActivityItem;
            // Any other item type ends the task at once, with progress left at 0.
            if (sharedItem == null)
            {
                return;
            }

            var sfi = sharedItem.SharedItem;
            var outpath = System.IO.Path.GetFileName(Item.LocalPath);

            if (cancellationTokenSource.IsCancellationRequested == true)
            {
                return;
            }

            GuidSoapResult zipAsync = null;
            if (sharedItem.SharedItem?.Mode == SharedFilesMode.UploadRequests)
            {
                // Every id in the list must be an integer. For example, "3,8" becomes [3, 8],
                // while an empty or non-numeric part makes int.Parse throw.
                var ids = sfi.ShareId.Split(',').ToList().ConvertAll(i => int.Parse(i));
                zipAsync = _fileRequestApi.ZipFileRequests(ids, outpath).Result;
            }
            else
            {
                // A share id that does not parse ends the task quietly, with no request sent.
                if (!int.TryParse(sfi.ShareId, out int shareId))
                {
                    return;
                }

                // True only for shared-out items, so any other mode sends false.
                var shareMode = sharedItem.SharedItem.Mode == SharedFilesMode.SharedOut;
                zipAsync = _shareApi.ZipSharedFiles(shareId, new List<string> { sfi.FileTitle }, outpath, shareMode).Result;
            }
                      

            // zipAsync.Result holds the operation Guid returned by whichever API was called.
            var opResult = this.ProcessOperation(zipAsync.Result);
            if (opResult.IsFinished == true)
            {
                // A finished operation keeps its id in the item's parameters, where later steps
                // can use it to reach the built archive.
                Item.Parameters = new ZipStorageFilesParameters
                {
                    OperationId = zipAsync.Result
                };
            }
            else
            {
                if (cancellationTokenSource.IsCancellationRequested == false)
                {
                    Item.ProgressPercent = 100;
                }
            }
        }
        #endregion
    }
}
