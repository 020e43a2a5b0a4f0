/*
 * Downloads a shared file, either a share received by the user, one of the user's own shared-out
 * files, or a server-built zip archive of several files. GetDownloadInfo classifies the item,
 * picks the remote handler name and records the zip operation id. GetUrlParams and
 * BuildDownloadUrl later read that id back from the download info. The V12 API takes its token and
 * auth data from the share SOAP handler. On V13 the URL is rebuilt on one of three REST routes
 * under the configured user URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using NLog;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class DownloadSharedFileTask : DownloadStorageFileTask
    {
        private readonly SoapManager _soapManager;

        /// <summary>
        /// Per instance and mutable: it starts as the share-in handler and GetDownloadInfo may
        /// switch it, so RemoteHandlerName is only right after GetDownloadInfo has run.
        /// </summary>
        private string REMOTE_HANDLER_NAME = SHARE_IN_HANDLER_NAME;

        protected override string RemoteHandlerName => REMOTE_HANDLER_NAME;
        private const string SHARE_IN_HANDLER_NAME = "GetFile.ashx";
        private const string SHARE_OUT_HANDLER_NAME = "GetMyFile.ashx";

        public DownloadSharedFileTask(FileActivityItem item, IDbContextHelper dbContextHelper,
            CommonService commonService, SoapManager soapManager)
            : base(item, dbContextHelper, commonService, soapManager)
        {
            _soapManager = soapManager;
        }

        protected override FileDownloadInfo GetDownloadInfo()
        {
            var sharedFileActivityItem = Item as SharedFileActivityItem;
            // Returns null when the item is not a shared item or lacks a share record.
            if (sharedFileActivityItem?.SharedItem == null)
                return null;

            var localPath = Item.LocalPath;
            if (string.IsNullOrEmpty(localPath))
            {
                // With no local path given, the file goes to a new GUID folder under the temp app
                // folder, named after the share's file title.
                localPath = Path.Combine(Path.GetTempPath(), GalsaRio.Common.Constants.AppName, Guid.NewGuid().ToString(), sharedFileActivityItem.SharedItem.File.Title);
            }

            // A zip operation id marks the download of a server-built archive; without
            // ZipStorageFilesParameters it is Guid.Empty.
            var zipGuid = (Item.Parameters as ZipStorageFilesParameters)?.OperationId ?? Guid.Empty;

            // Zip takes priority over share mode and uses the inherited storage handler;
            // shared-out files use the own-file handler; everything else keeps the share-in
            // default.
            if (zipGuid != Guid.Empty)
            {
                REMOTE_HANDLER_NAME = STORAGE_HANDLER_NAME;
            }
            else if (sharedFileActivityItem.SharedItem.Mode == SharedFilesMode.SharedOut)
            {
                REMOTE_HANDLER_NAME = SHARE_OUT_HANDLER_NAME;
            }

            // IsDorviVioPath is true when the local path lies under the inherited rootPath; a zip
            // download reports size 0 and is forced into a single part.
            return new SharedFileDownloadInfo()
            {
                ServerPath = sharedFileActivityItem.SharedItem.DownloadPathWithTitle,
                LocalPath = localPath,
                IsDorviVioPath = localPath.StartsWith(rootPath),
                Size = (zipGuid != Guid.Empty) ? 0 : sharedFileActivityItem.SharedItem.File.Size,
                LastModified = sharedFileActivityItem.SharedItem.File.Modified,
                ShareId = sharedFileActivityItem.SharedItem.ShareId,
                ZipGuid = zipGuid,
                IsForceSinglePart = zipGuid != Guid.Empty,
            };
        }

        protected override SoapClientAuthData GetAuthData(FileDownloadInfo fileInfo, bool refreshToken)
        {
            // Only V12 returns auth data; a refresh first calls GetDeviceStatus, and the auth data
            // is then requested with no storage name.
            if (_soapManager.IsV12)
            {
                if (refreshToken)
                {
                    ShareSoapHandler.Instance.GetDeviceStatus();
                }
                return ShareSoapHandler.Instance.GetAuthData(null);
            }
            return null;
        }

        protected override string GetToken(FileDownloadInfo fileInfo, bool refreshToken)
        {
            if (_soapManager.IsV12)
            {
                if (refreshToken)
                {
                    ShareSoapHandler.Instance.GetDeviceStatus();
                }

                string token = ShareSoapHandler.Instance.GetToken();

                // On V12 an empty token throws rather than sending the request without one.
                if (string.IsNullOrEmpty(token))
                    throw new Exception("No Token !");

                return token;
            }

            // Versions other than V12 use the storage task's token logic.
            return base.GetToken(fileInfo, refreshToken);
        }

        protected override Dictionary<string, object> GetUrlParams(FileDownloadInfo fileInfo)
        {
            var fileInfoEx = fileInfo as SharedFileDownloadInfo;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // path is always sent, escaped; ZipGuid only for a zip download; shareId only when the
            // info is a SharedFileDownloadInfo with a non-empty share id.
            parameters.Add("path", Uri.EscapeDataString(fileInfo.ServerPath));
            if (fileInfo.ZipGuid != Guid.Empty)
            {
                parameters.Add("ZipGuid", fileInfo.ZipGuid);
            }
            if (fileInfoEx != null && !string.IsNullOrEmpty(fileInfoEx.ShareId))
            {
                parameters.Add("shareId", fileInfoEx.ShareId);
            }
            return parameters;
        }

        protected override void BuildDownloadUrl(FileDownloadInfo fileInfo, out string destUrl, out bool isAd, out bool zip)
        {
            // The base URL and flags are built first; only destUrl may be replaced on V13.
            base.BuildDownloadUrl(fileInfo, out destUrl, out isAd, out zip);
            if (_soapManager.IsV13)
            {
                var sharedFileActivityItem = Item as SharedFileActivityItem;
                if (sharedFileActivityItem?.SharedItem == null)
                    return;

                if (fileInfo.ZipGuid != Guid.Empty)
                {
                    // A zip download always goes to the operation's result route, whatever the
                    // share mode, matching the handler choice made in GetDownloadInfo.
                    destUrl = $"operations/{fileInfo.ZipGuid}/result/download";
                }
                else if (sharedFileActivityItem.SharedItem.Mode == SharedFilesMode.SharedOut)
                {
                    // A shared-out file is the user's own drive file ("driveId://path", the link a
                    // double-click opens from the drive), so it comes from the drive's route.
                    var fileUrl = sharedFileActivityItem.SharedItem.File.FileUrl;
                    var driveAlias = fileUrl.Substring(0, fileUrl.IndexOf("://"));
                    destUrl = $"drive/{driveAlias}/items/download/" + Uri.EscapeDataString(fileUrl.Substring(driveAlias.Length + 3)).Replace("%2F", "/");
                }
                else
                {
                    // Shared-in files are addressed by share id followed by the share's download
                    // path.
                    destUrl = "shared/in/download/" + sharedFileActivityItem.SharedItem.ShareId + "/" + sharedFileActivityItem.SharedItem.DownloadPathWithTitle;
                }

                // Each V13 route above is relative and is prefixed with the configured user URL,
                // with a trailing slash ensured.
                var url = SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.UserSettings.Url;
                if (!url.EndsWith("/"))
                    url += "/";
                destUrl = url + destUrl;
            }
        }

        private static Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
