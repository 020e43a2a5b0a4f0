using System;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Delta.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Sync.Delta.Tasks
{
    /// <summary>
    /// 007's <see cref="DownloadDeltaSyncFileTask"/> (the signature or the delta of a file, saved
    /// beside it) with the operation id of <see cref="DownloadFileDeltaParameters"/>.
    /// </summary>
    public class DownloadStorageFileDeltaTask : DownloadDeltaSyncFileTask
    {
        public DownloadStorageFileDeltaTask(FileActivityItem item, IDbContextHelper dbContextHelper, CommonService commonService, SoapManager soapManager)
            : base(item, dbContextHelper, commonService, soapManager) { }

        /// <summary>
        /// A delta the server made in an operation is fetched as that operation's result, the way
        /// a zipped bundle is: single part, its size read from the operation.
        /// </summary>
        protected override FileDownloadInfo GetDownloadInfo()
        {
            var info = base.GetDownloadInfo();
            var operationId = (Item.Parameters as DownloadFileDeltaParameters)?.OperationId ?? Guid.Empty;
            if (operationId != Guid.Empty)
            {
                info.ZipGuid = operationId;
                info.IsForceSinglePart = true;
                info.Size = 0;
            }
            return info;
        }
    }
}
