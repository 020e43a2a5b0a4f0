/*
 * Previews a file from the user's own storage. Media files skip downloading in Process and are
 * played through the streaming interface. On the V13 API other files get a server preview URL in
 * the item's parameters. Otherwise the storage download runs into a preview-specific .html path
 * with a View flag. InvokeFinished launches the player or preview only for a completed item, and
 * ProcessException marks any failure so nothing is launched. The static GetPreviewDownloadInfo is
 * also used by the shared-file preview.
 */
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Net.Http.Headers;
using System.Threading;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Preview;
using GalsaRio.Common;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class PreviewStorageFileTask : DownloadStorageFileTask, IStreamingFileTask
    {
        private bool _isMediaPlayerType;
        private PreviewHelper _previewHelper;
        private IApiVersionProvider _apiVersionProvider;
        private IDriveFilesApi _driveFilesApi;
        public PreviewStorageFileTask(FileActivityItem item, IDbContextHelper dbContextHelper, CommonService commonService, PreviewHelper previewHelper,
            SoapManager soapManager, IDriveFilesApi driveFilesApi)
            : base(item, dbContextHelper, commonService, soapManager)
        {
            _apiVersionProvider = soapManager;
            _driveFilesApi = driveFilesApi;
            _previewHelper = previewHelper;
            // Decided once from the title at construction; Process, InvokeFinished and
            // GetUrlParams all branch on it.
            _isMediaPlayerType = _previewHelper.IsMediaPlayerType(Item.StorageItem.Title);
        }

        protected override void Process()
        {
            if (_isMediaPlayerType)
            {
                Thread.Sleep(100); // Wait for Item.StorageItem.RelativePath setting.
                return;
            }

            if (this._apiVersionProvider.IsV13)
            {
                // The drive is named by the root item's title and the file by its FileUrl; the
                // call blocks, and the returned URL becomes the preview parameters with no
                // download.
                var url = _driveFilesApi.GetPreviewUrl(Item.StorageItem.Root.Title, Item.StorageItem.FileUrl).Result.Result;
                Item.Parameters = new PreviewFileParameters(url);
                return;
            }
            base.Process();
        }

        protected override void InvokeFinished()
        {
            base.InvokeFinished();

            // The player or preview starts only when the item ended as completed.
            if (Item.IsCompleted)
            {
                if (_isMediaPlayerType)
                {
                    _previewHelper.RunMediaPlayer(this);
                }
                else
                {
                    _previewHelper.RunPreview(Item);
                }
            }
        }

        protected override void ProcessException(System.Exception ex)
        {
            base.ProcessException(ex);
            // Forces Failed after base handling, so InvokeFinished never sees this item as
            // completed.
            Item.Status = FileActivityStatus.Failed;
        }

        public string RelativePath
        {
            get { return Item.StorageItem.RelativePath; }
        }

        protected override FileDownloadInfo GetDownloadInfo()
        {
            var res = base.GetDownloadInfo();
            res = GetPreviewDownloadInfo(res);

            // Item.LocalPath is overwritten so the preview opens the path the download wrote to.
            Item.LocalPath = res.LocalPath;
            return res;
        }

        protected override Dictionary<string, object> GetUrlParams(FileDownloadInfo fileInfo)
        {
            var parameters = base.GetUrlParams(fileInfo);
            if (!_isMediaPlayerType)
            {
                // View=true is added only for non-media previews.
                parameters.Add("View", true);
            }
            return parameters;
        }

        /// <summary>
        /// Changes and returns the same object: it forces a single-part download and moves the
        /// target into a View folder under temp, keeping the file name and appending .html, e.g.
        /// 'C:\x\report.docx' becomes '%TEMP%\{AppName}\View\report.docx.html'.
        /// </summary>
        public static FileDownloadInfo GetPreviewDownloadInfo(FileDownloadInfo fileInfo)
        {
            fileInfo.IsForceSinglePart = true;
            fileInfo.LocalPath = Path.Combine(Path.GetTempPath(), GalsaRio.Common.Constants.AppName + "\\View", Path.GetFileName(fileInfo.LocalPath) + ".html");
            return fileInfo;
        }

        /// <summary>
        /// Explicit interface member that forwards to the inherited StartStreaming.
        /// </summary>
        void IStreamingFileTask.StartStreaming(int conIndex, RangeItemHeaderValue rangeItem, StreamingHandler streamingHandler)
        {
            StartStreaming(conIndex, rangeItem, streamingHandler);
        }
    }
}
