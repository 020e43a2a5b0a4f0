/*
 * Zips a single storage item on the server through the drive files API and follows the operation.
 * The item's URL is split at its last separator into a parent folder and a name, and the request
 * is sent with the root's title, that folder, the name, and the file name part of LocalPath as the
 * output name. When the operation reports finished, its id goes into the item's parameters.
 * Otherwise progress is set to 100 unless the task was cancelled.
 */
using System.Collections.Generic;
using System.IO;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class ZipStorageFilesTask : FileActivityTask
    {
        #region Constructors

        public ZipStorageFilesTask(IDriveFilesApi driveFilesApi, FileActivityItem item) :
            base(item)
        {
            _driveFilesApi = driveFilesApi;           
        }
        #endregion


        #region Variables
        private IDriveFilesApi _driveFilesApi;
        #endregion

        #region Functions
        protected override void Process()
        {
            Item.Status = FileActivityStatus.Processing;
            Item.ProgressPercent = 0;

            // Reads the storage item, its root and the root's storage info without null checks, so
            // all three must be set.
            var i = Item.StorageItem;
            var root = i.Root;
            var pathSep = root.StorageInfo.PathSeparator;
            var fileUrl = i.FileUrl;
            var lastSep = fileUrl.LastIndexOf(pathSep);
            // The folder keeps the whole separator. With "/" as the separator, "/docs/report.pdf"
            // gives the folder "/docs/" and the item "report.pdf". A URL with no separator gives
            // an empty folder, and the whole URL becomes the item.
            var folder = lastSep != -1 ? fileUrl.Substring(0, lastSep + pathSep.Length) : "";
            var item = fileUrl.Substring(folder.Length);
            var outpath = System.IO.Path.GetFileName(Item.LocalPath);

            if (cancellationTokenSource.IsCancellationRequested == true)
            {
                return;
            }

            // The root's Title is passed as the storage name, and Result blocks until the server
            // returns the operation id.
            var zipAsync = _driveFilesApi.ZipFiles(root.Title, folder, new List<string> { item }, outpath).Result;


            var opResult = this.ProcessOperation(zipAsync.Result);
            if (opResult.IsFinished == true)
            {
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
