/*
 * Extends the storage-file download so that a delta-sync item can fetch a file signature or a
 * delta instead of the plain file. Both overrides read the same item parameters. The local path
 * gets the matching extension and the request gets the matching flag, so the saved name and the
 * server request always agree.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using System.Collections.Generic;

namespace DorviVio.Windows.FileActivity.Tasks
{
    public class DownloadDeltaSyncFileTask : DownloadStorageFileTask
    {
        public DownloadDeltaSyncFileTask(FileActivityItem item, IDbContextHelper dbContextHelper, Common.Services.CommonService commonService, Common.SoapManager soapManager) : base(item, dbContextHelper, commonService, soapManager) { }

        protected override FileDownloadInfo GetDownloadInfo()
        {
            var baseInfo = base.GetDownloadInfo() as StorageFileDownloadInfo;
            string localPath = baseInfo.LocalPath;
            var parameters = Item.Parameters as DownloadDeltaSyncFileParameters;
            // If both flags are set, the signature extension goes on first and the delta extension
            // follows it.
            if (parameters?.IsFileSignature == true)
            {// 签名扩展名
                localPath += Constants.EXT_SIGNATURE;
            }
            if (parameters?.IsDelta == true)
            {//Delta扩展名
                localPath += Constants.EXT_DELTA;
            }
            baseInfo.LocalPath = localPath;

            return baseInfo;
        }

        protected override Dictionary<string, object> GetUrlParams(FileDownloadInfo fileInfo)
        {
            var baseParams = base.GetUrlParams(fileInfo);
            var parameters = Item.Parameters as DownloadDeltaSyncFileParameters;
            if (parameters?.IsFileSignature == true)
            {
                // Neither key is among those the base GetUrlParams adds, so Dictionary.Add does
                // not throw on a duplicate key.
                baseParams.Add("IsFileSignature", true.ToString());
            }
            if (parameters?.IsDelta == true)
            {
                baseParams.Add("IsDelta", true.ToString());
            }

            return baseParams;
        }
    }
}
