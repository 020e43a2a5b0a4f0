/*
 * Loads thumbnail previews for shared-file items by picking one of two SOAP back ends based on the
 * mode. SharedIn and SharedOut go through the share handler, keyed by a numeric share id and the
 * download path with title. UploadRequests, and in GetThumbnailUrl any other mode, go through the
 * storage handler, keyed by the item's link relative to its root. The base class calls
 * CheckRefreshThumbnailInternal to poll thumbnail status, GetThumbnailUrl to build the address,
 * and GetWebRequest to fetch the image.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Net;
using System.Threading.Tasks;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalsaRio.Log;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class SharedPreviewImage : PreviewImage<SharedFileItem>
    {
        public SharedFilesMode Mode { get; private set; }

        public SharedPreviewImage(SharedFileItem storageItem, SharedFilesMode mode) : base(storageItem)
        {
            Mode = mode;
        }

        /// <summary>
        /// Work is scheduled on the task factory of the underlying file, not on one owned by this
        /// preview.
        /// </summary>
        protected override TaskFactory TaskFactory { get { return StorageItem.File.TaskFactory; } }

        protected override HttpWebRequest GetWebRequest(string url)
        {
            // Builds the request from the ThumbnailUrl property and attaches the share handler's
            // auth data only when it reports a secure login.
            var request = (HttpWebRequest) WebRequest.Create(ThumbnailUrl);
            request.UserAgent = DorviVio.Windows.Common.Constants.UserAgent;

            if (ShareSoapHandler.Instance.IsSecureLogin)
            {
                var authData = ShareSoapHandler.Instance.GetAuthData(null);
                authData?.AddToWebRequest(request);
            }

            request.UseDefaultCredentials = StorageSoapHandler.Instance.IsUseSSO;
            // PreAuthenticate mirrors UseDefaultCredentials, so it is on only when the storage
            // handler reports SSO.
            request.PreAuthenticate = request.UseDefaultCredentials;
            return request;
        }

        /// <summary>
        /// Returns true only when a thumbnail became available and was shown. Generating only turns
        /// on the loading state, and None clears the URL. A missing result, or any mode other than
        /// the three handled, changes nothing and returns false.
        /// </summary>
        protected override bool CheckRefreshThumbnailInternal()
        {
            bool changed = false;
            try
            {
                if (Mode == SharedFilesMode.SharedIn || Mode == SharedFilesMode.SharedOut)
                {
                    // int.Parse throws on a null or non-numeric id. The catch below logs the error
                    // and the method returns false.
                    var shareId = int.Parse(StorageItem.ShareId);
                    var downloadPathWithTitle = StorageItem.DownloadPathWithTitle;
                    var requestThumbnailResult = ShareSoapHandler.Instance.GetThumbnailInfo(Mode == SharedFilesMode.SharedIn, shareId, new[] { downloadPathWithTitle });
                    // Only the first file of the first result is checked. An empty response leaves
                    // fileInfo null, so none of the status branches match.
                    var fileInfo = requestThumbnailResult.Result != null && requestThumbnailResult.Result.Length > 0 && requestThumbnailResult.Result[0].Files.Length > 0 ? requestThumbnailResult.Result[0].Files[0] : null;
                    if (fileInfo?.ThumbnailStatus == DorviVio.Windows.Common.EsShare2.ThumbnailStatusEnum.Available)
                    {
                        ShowThumbnail();
                        changed = true;
                    }
                    else if (fileInfo?.ThumbnailStatus == DorviVio.Windows.Common.EsShare2.ThumbnailStatusEnum.Generating)
                    {
                        IsPreviewLoading = true;
                    }
                    else if (fileInfo?.ThumbnailStatus == DorviVio.Windows.Common.EsShare2.ThumbnailStatusEnum.None)
                    {
                        ThumbnailUrl = null;
                        IsPreviewLoading = false;
                    }
                }
                else if (Mode == SharedFilesMode.UploadRequests)
                {
                    var shareId = StorageItem.ShareId ?? "";
                    var root = StorageItem.Root?.Link ?? "";
                    // Strips the root link prefix. For example, link "/req/a.png" with root "/req"
                    // gives "/a.png", and with no root the whole link is kept. A root longer than
                    // the link makes Substring throw, which the catch handles.
                    var path = StorageItem.Link.Substring(root.Length);
                    
                    var requestThumbnailResult = StorageSoapHandler.Instance.GetThumbnailInfo(new[] { path }, shareId);
                    var fileInfo = requestThumbnailResult.Result != null && requestThumbnailResult.Result.Length > 0 ? requestThumbnailResult.Result[0] : null;
                    if (fileInfo?.ThumbnailStatus == DorviVio.Windows.Common.EsStorage.ThumbnailStatusEnum.Available)
                    {
                        ShowThumbnail();
                        changed = true;
                    }
                    else if (fileInfo?.ThumbnailStatus == DorviVio.Windows.Common.EsStorage.ThumbnailStatusEnum.Generating)
                    {
                        // The flag is set only when it is not already true.
                        if (!IsPreviewLoading)
                            IsPreviewLoading = true;
                    }
                    else if (fileInfo?.ThumbnailStatus == DorviVio.Windows.Common.EsStorage.ThumbnailStatusEnum.None)
                    {
                        ThumbnailUrl = null;
                        IsPreviewLoading = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from either handler or from parsing are logged as warnings and never
                // reach the caller.
                Logger.Warn(ex);
            }

            return changed;
        }


        /// <summary>
        /// Unlike the status check, this method has no catch, so a non-numeric share id here throws
        /// to the caller.
        /// </summary>
        protected override string GetThumbnailUrl()
        {
            string url;
            if (Mode == SharedFilesMode.SharedIn || Mode == SharedFilesMode.SharedOut)
            {
                var shareId = int.Parse(StorageItem.ShareId);
                var downloadPathWithTitle = StorageItem.DownloadPathWithTitle;
                url = ShareSoapHandler.Instance.GetThumbnailUrl(Mode == SharedFilesMode.SharedIn, shareId, downloadPathWithTitle);
            }
            else
            {
                var shareId = StorageItem.ShareId ?? "";
                var root = StorageItem.Root?.Link ?? "";
                var path = StorageItem.Link.Substring(root.Length);
                url = StorageSoapHandler.Instance.GetThumbnailUrl(path, shareId);
            }

            return url;
        }
    }
}
