/*
 * Downloads a file reached through a share record, supplying the server path, local target, auth
 * data, token, query parameters and URL that the base download task asks for. GetDownloadInfo runs
 * first and carries the share id as StorageName. On the V12 API, GetAuthData and GetToken key the
 * storage SOAP handler by that name. On other versions, GetAuthData returns null and GetToken uses
 * the SOAP manager's login token. On V13 the download URL is replaced by the configured user URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using NLog;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class DownloadRequestedFileTask : DownloadTask
    {
        private readonly SoapManager _soapManager;

        public DownloadRequestedFileTask(FileActivityItem item, IDbContextHelper dbContextHelper, SoapManager soapManager)
            : base(item, dbContextHelper, soapManager)
        {
            _soapManager = soapManager;
        }

        private const string STORAGE_HANDLER_NAME = "DownloadStorageFile.ashx";
        /// <summary>
        /// Handler name the base task uses when addressing the server endpoint.
        /// </summary>
        protected override string RemoteHandlerName => STORAGE_HANDLER_NAME;

        protected override FileDownloadInfo GetDownloadInfo()
        {
            var sharedFileActivityItem = Item as SharedFileActivityItem;
            // Returns null when the activity item is not a shared item or has no share record.
            if (sharedFileActivityItem?.SharedItem == null)
                return null;

            // The share's Link is used as-is; a path is assembled from titles only when it is
            // empty.
            var serverPath = sharedFileActivityItem.SharedItem.Link;
            if (string.IsNullOrEmpty(serverPath))
            {
                // With a parent the path becomes '{parent file title}/{parent user email}/{file
                // title}'; without one it is the file title alone.
                if (sharedFileActivityItem.SharedItem.Parent != null)
                    serverPath = $"{sharedFileActivityItem.SharedItem.Parent.File.Title}/{sharedFileActivityItem.SharedItem.Parent.User.Email}/";
                serverPath += $"{sharedFileActivityItem.SharedItem.File.Title}";
            }

            var localPath = Item.LocalPath;
            if (string.IsNullOrEmpty(localPath))
            {
                // With no local path, the file goes to a fresh GUID-named folder,
                // %TEMP%\{AppName}\{new guid}\{title}, so repeated downloads of the same title
                // land in separate folders.
                localPath = Path.Combine(Path.GetTempPath(), GalsaRio.Common.Constants.AppName, Guid.NewGuid().ToString(), Item.StorageItem.Title);
            }

            // Version is left null, and the share id travels as StorageName, which GetAuthData and
            // GetToken read back.
            return new StorageFileDownloadInfo()
            {
                ServerPath = serverPath,
                LocalPath = localPath,
                Size = Item.StorageItem.Size,
                LastModified = Item.StorageItem.Modified,
                Version = null,
                StorageName = sharedFileActivityItem.SharedItem.ShareId,
            };
        }

        protected override Common.Data.SoapClientAuthData GetAuthData(FileDownloadInfo fileInfo, bool refreshToken)
        {
            // Only the V12 API uses per-storage auth data; for any other version this returns
            // null.
            if (_soapManager.IsV12)
            {
                var storageInfo = fileInfo as StorageFileDownloadInfo;
                // Null when the info is not a StorageFileDownloadInfo such as GetDownloadInfo
                // builds.
                if (storageInfo == null)
                    return null;

                // A refresh drops the cached token for this storage before the handler is asked
                // again.
                if (refreshToken)
                {
                    StorageSoapHandler.Instance.ResetTokenForUploadRequest(storageInfo.StorageName);
                }

                return StorageSoapHandler.Instance.GetAuthData(storageInfo.StorageName);
            }

            return null;
        }

        protected override string GetToken(FileDownloadInfo fileInfo, bool refreshToken)
        {
            if (_soapManager.IsV12)
            {
                var storageInfo = fileInfo as StorageFileDownloadInfo;
                if (storageInfo == null)
                    return null;

                if (refreshToken)
                {
                    StorageSoapHandler.Instance.ResetTokenForUploadRequest(storageInfo.StorageName);
                }

                string token = StorageSoapHandler.Instance.GetTokenForUploadRequest(storageInfo.StorageName);

                // On V12 an empty token throws rather than letting the request go out without one.
                if (string.IsNullOrEmpty(token))
                    throw new Exception($"No Token for File Request - {storageInfo.StorageName} !");

                return token;
            }

            // Outside V12 a refresh means a fresh login, after which the manager's current access
            // token is returned.
            if (refreshToken) _soapManager.Login();

            return _soapManager.AccessToken;
        }

        protected override Dictionary<string, object> GetUrlParams(FileDownloadInfo fileInfo)
        {
            // The server path is the only query parameter and is percent-escaped here.
            return new Dictionary<string, object>
            {
                {"path", Uri.EscapeDataString(fileInfo.ServerPath)}
            };
        }

        protected override void BuildDownloadUrl(FileDownloadInfo fileInfo, out string destUrl, out bool isAd, out bool zip)
        {
            // The base builds the URL first, so isAd and zip always come from its logic; only
            // destUrl may be replaced afterwards.
            base.BuildDownloadUrl(fileInfo, out destUrl, out isAd, out zip);
            if (_soapManager.IsV13)
            {
                var sharedFileActivityItem = Item as SharedFileActivityItem;
                if (sharedFileActivityItem?.SharedItem == null)
                    return;
                // On V13 with a share record, the base-built destUrl is discarded and the result
                // is the configured user URL alone, with a trailing slash appended when missing.
                destUrl = "";
                var url = SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.UserSettings.Url;
                if (!url.EndsWith("/"))
                    url += "/";
                destUrl = url + destUrl;
            }
        }

        private static Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
