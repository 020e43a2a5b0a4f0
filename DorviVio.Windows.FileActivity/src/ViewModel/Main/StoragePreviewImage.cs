/*
 * Supplies thumbnail previews for a storage item through the shared StorageSoapHandler. Both the
 * status check and the URL lookup send the item's path relative to its root's storage URL,
 * together with the root's title. The status check shows the thumbnail, keeps it loading, or
 * clears it, depending on the server's reply.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using GalsaRio.Log;
using System;
using System.Net;
using System.Threading.Tasks;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    public partial class StoragePreviewImage : PreviewImage<StorageItem>
    {
        public StoragePreviewImage(StorageItem storageItem) : base(storageItem)
        {
        }

        protected override TaskFactory TaskFactory => StorageItem?.TaskFactory;

        protected override HttpWebRequest GetWebRequest(string url)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(ThumbnailUrl);
            webRequest.UserAgent = Common.Constants.UserAgent;
            if (StorageSoapHandler.Instance.IsSecureLogin)
            {
                // An item without a root looks up auth data under an empty name.
                string name = StorageItem.Root?.Title ?? "";
                StorageSoapHandler.Instance.GetAuthData(name)?.AddToWebRequest(webRequest);
            }

            //Handle SSO
            webRequest.UseDefaultCredentials = StorageSoapHandler.Instance.IsUseSSO;
            // Pre-authentication is on exactly when default credentials are used.
            webRequest.PreAuthenticate = webRequest.UseDefaultCredentials;
            return webRequest;
        }

        protected override bool CheckRefreshThumbnailInternal()
        {
            var isCompleted = false;
            try
            {
                var root = StorageItem.Root;
                var rootName = root?.Title ?? "";
                var rootUrl = root?.StorageInfo?.Url ?? "";
                // A root URL of 20 characters leaves the file URL from index 20 on; with no root,
                // the whole URL is sent. A file URL shorter than the root URL throws, and the
                // catch below logs it.
                var fileUrl = StorageItem.FileUrl.Substring(rootUrl.Length);
                var result = StorageSoapHandler.Instance.GetThumbnailInfo(new[] { fileUrl }, rootName);

                // Only one path was sent, so only the first entry counts; a null or empty result
                // returns false.
                var resultItem = result.Result != null && result.Result.Length > 0 ? result.Result[0] : null;
                if (resultItem != null && resultItem.ThumbnailStatus == ThumbnailStatusEnum.Ready)
                {
                    ShowThumbnail();
                    isCompleted = true;
                }
                else if (resultItem != null && resultItem.ThumbnailStatus == ThumbnailStatusEnum.InProcessing)
                    IsPreviewLoading = true;
                else if (resultItem != null && resultItem.ThumbnailStatus == ThumbnailStatusEnum.None)
                {
                    // None ends the check without an image.
                    ThumbnailUrl = null;
                    IsPreviewLoading = false;
                    isCompleted = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
            }

            return isCompleted;
        }

        protected override string GetThumbnailUrl()
        {
            var root = StorageItem.Root;
            var rootName = root?.Title ?? "";
            var rootUrl = root?.StorageInfo?.Url ?? "";
            // An exception from the substring or the lookup reaches the caller here.
            var fileUrl = StorageItem.FileUrl.Substring(rootUrl.Length);
            return StorageSoapHandler.Instance.GetThumbnailUrl(fileUrl, rootName);
        }
    }
}
