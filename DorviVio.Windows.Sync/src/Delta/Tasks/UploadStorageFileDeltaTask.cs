using System;
using System.Collections.Generic;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Delta.ViewModel.FileActivity.Parameters;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Sync.Delta.Tasks
{
    /// <summary>
    /// Uploads the signature or the delta of a file (beside it, under a fixed extension) instead
    /// of the file, as <see cref="UploadFileDeltaParameters"/> say; with neither flag it is the
    /// plain upload. The flags travel as the upload's URL values and in FinishPartialUpload, which
    /// only the V12 storage service takes.
    /// </summary>
    public class UploadStorageFileDeltaTask : UploadStorageFileTask
    {
        private readonly StorageSoapHandler _storageSoapHandler;
        private readonly SoapManager _soapManager;

        public UploadStorageFileDeltaTask(
            FileActivityItem item,
            IApplication application,
            IDbContextHelper dbContextHelper,
            CommonService commonService,
            StorageSoapHandler storageSoapHandler,
            SoapManager soapManager,
            IDriveFilesApi driveFilesApi,
            IMessenger messenger)
            : base(item, application, dbContextHelper, commonService, storageSoapHandler, soapManager, driveFilesApi, messenger)
        {
            _storageSoapHandler = storageSoapHandler;
            _soapManager = soapManager;
        }

        private UploadFileDeltaParameters DeltaParameters => Item.Parameters as UploadFileDeltaParameters;

        private bool IsDeltaUpload => DeltaParameters?.IsFileSignature == true || DeltaParameters?.IsFileDelta == true;

        /// <summary>
        /// A signature leaves the server's file as it is: the server only makes a delta from it,
        /// in the operation whose id is handed back in the parameters. So the checks and the cache
        /// update that follow the upload of a file are left out.
        /// </summary>
        protected override void Process()
        {
            if (IsDeltaUpload && !_soapManager.IsV12)
            {
                // The V13 upload calls carry no delta flags: the server would take the signature
                // or the delta for the file's new content.
                throw new NotSupportedException("Delta upload needs the V12 storage service.");
            }
            var parameters = DeltaParameters;
            if (parameters?.IsFileSignature != true)
            {
                base.Process();
                return;
            }

            var result = UploadFile(GetUploadInfo());
            parameters.OperationId = result.OperationId;
            if (result.OperationId != Guid.Empty)
            {
                DoProcessOperation(result.OperationId);
            }
        }

        protected override FileUploadInfo GetUploadInfo()
        {
            var uploadInfo = base.GetUploadInfo();
            if (DeltaParameters?.IsFileSignature == true)
            {
                uploadInfo.LocalPath += GalsaRio.Common.Constants.EXT_SIGNATURE;
            }
            if (DeltaParameters?.IsFileDelta == true)
            {
                uploadInfo.LocalPath += GalsaRio.Common.Constants.EXT_DELTA;
            }
            return uploadInfo;
        }

        /// <summary>
        /// Called once the delta is open for sending. What follows the upload (the server's size
        /// against the local one, the local cache row) is about the file the server rebuilds from
        /// the delta, so the upload's path goes back to that file.
        /// </summary>
        protected override void CheckForPartialUpload(StorageProperties storageProp, long fileSize, FileUploadInfo uploadInfo)
        {
            base.CheckForPartialUpload(storageProp, fileSize, uploadInfo);
            if (DeltaParameters?.IsFileDelta == true)
            {
                uploadInfo.LocalPath = Item.LocalPath;
            }
        }

        protected override Dictionary<string, object> GetUrlParams(string fileUrl, bool isPartialUpload, long pBegin, long pEnd, long fullSize, DateTime lastModTimeUtc)
        {
            var urlParams = base.GetUrlParams(fileUrl, isPartialUpload, pBegin, pEnd, fullSize, lastModTimeUtc);
            // As with the tags, a partial upload gives the flags to FinishPartialUpload instead.
            if (!isPartialUpload)
            {
                if (DeltaParameters?.IsFileSignature == true)
                {
                    urlParams.Add("IsFileSignature", true.ToString());
                }
                if (DeltaParameters?.IsFileDelta == true)
                {
                    urlParams.Add("IsDelta", true.ToString());
                }
            }
            return urlParams;
        }

        protected override FinishPartialUploadSoapResult DoPartialUpload(string fileUrl, long partSize, long insLength, IEnumerable<Tuple<int, string>> md5hashes,
            DateTime lastModTimeUtc, string storageName, UploadFileParameters ufParams)
        {
            if (!IsDeltaUpload)
            {
                return base.DoPartialUpload(fileUrl, partSize, insLength, md5hashes, lastModTimeUtc, storageName, ufParams);
            }
            return _storageSoapHandler.FinishPartialUpload(fileUrl, Convert.ToInt32(partSize), insLength, md5hashes, lastModTimeUtc, storageName,
                ufParams?.DocTagsId, ufParams?.ClearCategoriesId, DeltaParameters.IsFileDelta, DeltaParameters.IsFileSignature);
        }
    }
}
