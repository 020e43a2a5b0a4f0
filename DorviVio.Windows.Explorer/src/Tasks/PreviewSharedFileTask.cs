/*
 * Previews a file received through a share. In Process, media files skip downloading and are
 * played through the streaming interface once the task finishes. On the V13 API, other files get a
 * server preview URL stored in the item's parameters. Otherwise the inherited shared-file download
 * runs with a preview-specific local path and a View flag. InvokeFinished then opens the media
 * player or the preview.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class PreviewSharedFileTask : DownloadSharedFileTask, IStreamingFileTask
    {
        private bool _isMediaPlayerType;
        private PreviewHelper _previewHelper;
        private IApiVersionProvider _apiVersionProvider;
        private IShareApi _shareApi;
        public PreviewSharedFileTask(FileActivityItem item, IDbContextHelper dbContextHelper, PreviewHelper previewHelper,
            CommonService commonService, SoapManager soapManager, IShareApi shareApi)
            : base(item, dbContextHelper, commonService, soapManager)
        {
            _apiVersionProvider = soapManager;
            _shareApi = shareApi;
            _previewHelper = previewHelper;
            // Decided once from the title at construction; Process, InvokeFinished and
            // GetUrlParams all branch on it.
            _isMediaPlayerType = _previewHelper.IsMediaPlayerType(Item.StorageItem.Title);
        }

        protected override void Process()
        {
            // Media files are never downloaded here; the player reads them through StartStreaming.
            if (_isMediaPlayerType)
            {
                Thread.Sleep(100); // Wait for Item.StorageItem.RelativePath setting.
                return;
            }

            if (this._apiVersionProvider.IsV13)
            {
                var sharedFileActivityItem = Item as SharedFileActivityItem;
                if (sharedFileActivityItem?.SharedItem == null)
                    return;
                // ShareId has to parse as an int; the call blocks on the async API, and no file is
                // downloaded on this path.
                var url = _shareApi.GetPreviewUrl(int.Parse(sharedFileActivityItem.SharedItem.ShareId), sharedFileActivityItem.SharedItem.DownloadPathWithTitle).Result.Result;
                Item.Parameters = new PreviewFileParameters(url);
                return;
            }
            base.Process();
        }

        protected override void InvokeFinished()
        {
            // Unlike the storage preview, this launches the player or preview without checking
            // whether the item completed.
            base.InvokeFinished();
            if (_isMediaPlayerType)
            {
                _previewHelper.RunMediaPlayer(this);
            }else
            {
                _previewHelper.RunPreview(Item);
            }
        }

        public string RelativePath
        {
            get { return Item.StorageItem.RelativePath; }
        }

        /// <summary>
        /// Passes the shared-file info through the storage preview's rewrite and stores the new
        /// .html path on the item, so the preview opens the file actually written.
        /// </summary>
        protected override FileDownloadInfo GetDownloadInfo()
        {
            var res = base.GetDownloadInfo();
            res = PreviewStorageFileTask.GetPreviewDownloadInfo(res);
            Item.LocalPath = res.LocalPath;
            return res;
        }

        protected override Dictionary<string, object> GetUrlParams(FileDownloadInfo fileInfo)
        {
            var parameters = base.GetUrlParams(fileInfo);
            if (!_isMediaPlayerType)
            {
                // View=true is added only for non-media previews; media requests keep the plain
                // download parameters.
                parameters.Add("View", true);
            }
            return parameters;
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
