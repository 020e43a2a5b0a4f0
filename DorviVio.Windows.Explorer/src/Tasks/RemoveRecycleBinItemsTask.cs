/*
 * Permanently removes the chosen recycle bin entries on one storage. Each entry is mapped to an
 * RBFileInfo with its id, server path and folder flag, and the set is sent in one call. The task
 * then follows the server operation when a non-empty operation id comes back. Cancellation is
 * checked once before the request and again before progress is set to 100.
 */
using System;
using System.Linq;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class RemoveRecycleBinItemsTask : FileActivityTask
    {
        #region Constructors

        public RemoveRecycleBinItemsTask(Common.Interfaces.ApiClient.IRecycleBinApi recycleBinApi, FileActivityItem item) :
            base(item)
        {
            _recycleBinApi = recycleBinApi; 
        }
        #endregion

        #region Variables
        private Common.Interfaces.ApiClient.IRecycleBinApi _recycleBinApi;
        #endregion


        #region Functions

        protected override void Process()
        {
            Item.Status = FileActivityStatus.Processing;
            Item.ProgressPercent = 0;

            var rbRestoreItem = Item as RemoveRecycleBinItemsFileActivityItem;

            // The null-conditional means a missing list gives a null request, which is still sent
            // to the API.
            var request = rbRestoreItem.RecycleBinItems?.ConvertAll<RBFileInfo>(item => new RBFileInfo
            {
                Id = item.Id,
                ServerPath = item.FileUrl,
                IsFolder = item.IsFolder
            }).ToArray();

            if (cancellationTokenSource.IsCancellationRequested == true)
            {
                return;
            }

            // Result blocks until the server replies, so a cancellation after this point cannot
            // stop the request.
            var result = _recycleBinApi.RemoveRecycleBinItems(rbRestoreItem.StorageName, request).Result;
            if (result.OperationId.HasValue == true)
            {
                // Neither a missing id nor Guid.Empty starts any polling, and the task moves on to
                // the final progress update.
                if (result.OperationId.Value != Guid.Empty)
                {
                    this.ProcessOperation(result.OperationId.Value);
                }
            }

            if (cancellationTokenSource.IsCancellationRequested == false)
            {
                Item.ProgressPercent = 100;
            }
        }
        #endregion
    }
}
