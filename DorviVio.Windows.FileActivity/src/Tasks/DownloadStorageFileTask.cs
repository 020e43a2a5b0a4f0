/*
 * Fetches a storage file, or the result of a zip operation, to a local path by filling in the
 * download hooks of DownloadTask. GetDownloadInfo describes the download from the item.
 * GetUrlParams and BuildDownloadUrl turn that description into a request. GetToken and GetAuthData
 * supply credentials and can re-authenticate first. GetServerFileSize asks the operations API for
 * the size of zip results. Branches depend on the SoapManager's IsV12 and IsV13 flags and on
 * whether the item's parameters are ZipStorageFilesParameters, which marks a zip download.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Constants = GalsaRio.Common.Constants;

namespace DorviVio.Windows.FileActivity.Tasks
{
    public class DownloadStorageFileTask : DownloadTask
    {
        public const string STORAGE_HANDLER_NAME = "DownloadStorageFile.ashx";

        /// <summary>
        /// Kept for version checks, login, tokens, drive ids and the operations API.
        /// </summary>
        private SoapManager _soapManager;
        /// <summary>
        /// Copied from CommonService at construction and used to test whether the local path lies
        /// under it.
        /// </summary>
        protected string rootPath;

        protected override string RemoteHandlerName => STORAGE_HANDLER_NAME;

        public DownloadStorageFileTask(FileActivityItem item, IDbContextHelper dbContextHelper, CommonService commonService, SoapManager soapManager) : base(item, dbContextHelper, soapManager)
        {
            _soapManager = soapManager;
            rootPath = commonService.RootPath;
        }

        /// <summary>
        /// Public entry point that runs the inherited Process with no extra steps.
        /// </summary>
        public void ProcessDownload()
        {
            Process();
        }

        protected override FileDownloadInfo GetDownloadInfo()
        {
            string serverPath;
            string storageName;
            StorageInfo storageInfo;
            Item.StorageItem.GetStorageItemPath(out serverPath, out storageName, out storageInfo);

            string destination = "";
            // Recycle-bin items download from their own FileUrl, while other items resolve a path
            // from serverPath and storageInfo.
            if (Item.StorageItem is RecycleBinItem)
            {
                destination = Item.StorageItem.FileUrl;
            }
            else
            {
                destination = StorageSoapHandler.GetStoragePath(serverPath, storageInfo);
            }

            //generate local file path
            string localFilePath = Item.LocalPath;
            // With no path given, a fresh GUID folder under the temp directory and app name keeps
            // downloads with the same title from clashing, for example
            // Temp\AppName\<guid>\Report.docx.
            if (string.IsNullOrEmpty(localFilePath))
            {
                localFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Constants.AppName, Guid.NewGuid().ToString(), Item.StorageItem.Title);
            }

            ZipStorageFilesParameters p = (Item.Parameters as ZipStorageFilesParameters);
            // Guid.Empty means a plain file download, and any other value names the zip operation
            // whose result is fetched.
            Guid zipGuid = p == null ? Guid.Empty : p.OperationId;

            // Zip downloads start with size 0, and GetServerFileSize fills in the real size.
            // Otherwise ServerSize is used when positive and Size when it is not; for example,
            // ServerSize 0 and Size 2048 give 2048. Resume is only enabled for SharePoint storage,
            // and zips are forced to a single part.
            return new StorageFileDownloadInfo()
            {
                ServerPath = destination,
                LocalPath = localFilePath,
                IsDorviVioPath = localFilePath.StartsWith(this.rootPath),
                Size = zipGuid != Guid.Empty ? 0 : (Item.StorageItem.ServerSize > 0 ? Item.StorageItem.ServerSize : Item.StorageItem.Size),
                LastModified = Item.StorageItem.Modified,
                Version = Item.StorageItem.Version,
                StorageName = storageName,
                IsSupportResume = storageInfo?.IsSharepoint == true,
                ZipGuid = zipGuid,
                IsForceSinglePart = zipGuid != Guid.Empty,
            };
        }

        protected override SoapClientAuthData GetAuthData(FileDownloadInfo fileInfo, bool refreshToken)
        {
            // Auth data is only produced on V12; every other version gets null.
            if (_soapManager.IsV12)
            {
                var p = this.Item.Parameters as ZipStorageFilesParameters;
                SoapClientAuthData authData = null;
                string storageName = null;
                if (p != null)
                {
                    //1. 压缩文件。可能存在token失效并重新认证的情况
                    if (refreshToken)
                    {
                        ShareSoapHandler.Instance.GetAccountStatus().Wait();//内部存在Relogin进行重新认证
                    }
                    // This name only appears in the exception message below.
                    storageName = "##Temp##";
                    authData = ShareSoapHandler.Instance.GetAuthData(null);
                }
                else
                {
                    //2. 下载文件。可能存在token失效并重新认证的情况
                    var fileDownloadInfo = fileInfo as StorageFileDownloadInfo;
                    // A non-storage download info makes this return null instead of throwing.
                    if (fileDownloadInfo == null)
                    {
                        return null;
                    }
                    if (refreshToken)
                    {
                        StorageSoapHandler.Instance.GetFileInfo(fileDownloadInfo.StorageName, string.Empty);//内部存在Relogin进行重新认证
                    }
                    storageName = fileDownloadInfo.StorageName;
                    authData = StorageSoapHandler.Instance.GetAuthData(storageName);
                }

                // Missing auth data is only an error under secure login; otherwise null is
                // returned.
                if (authData == null && ShareSoapHandler.Instance.IsSecureLogin)
                {
                    throw new Exception($"No Token for storage - {storageName} !");
                }
                return authData;
            }
            return null;
        }

        /// <summary>
        /// Follows GetAuthData, but on V12 an empty token always throws. Other versions use the
        /// SoapManager's access token and log in again first when refreshToken is set.
        /// </summary>
        protected override string GetToken(FileDownloadInfo fileInfo, bool refreshToken)
        {
            if (_soapManager.IsV12)
            {
                var p = this.Item.Parameters as ZipStorageFilesParameters;
                string token = null;
                string storageName = null;
                if (p != null)
                {
                    //1. 压缩文件。可能存在token失效并重新认证的情况
                    if (refreshToken)
                    {
                        ShareSoapHandler.Instance.GetAccountStatus().Wait();//内部存在Relogin进行重新认证
                    }
                    storageName = "##Temp##";
                    token = ShareSoapHandler.Instance.GetToken();
                }
                else
                {
                    //2. 下载文件。可能存在token失效并重新认证的情况
                    var fileDownloadInfo = fileInfo as StorageFileDownloadInfo;
                    if (fileDownloadInfo == null)
                    {
                        return null;
                    }
                    if (refreshToken)
                    {
                        StorageSoapHandler.Instance.GetFileInfo(fileDownloadInfo.StorageName, string.Empty);//内部存在Relogin进行重新认证
                    }
                    storageName = fileDownloadInfo.StorageName;
                    token = StorageSoapHandler.Instance.GetTokenForStorage(storageName);
                }

                if (string.IsNullOrEmpty(token))
                {
                    throw new Exception($"No Token for storage - {storageName} !");
                }
                return token;
            }
            else
            {
                // Re-login before reading AccessToken, so the refreshed token is the one returned.
                if (refreshToken)
                {
                    _soapManager.Login(false, false);
                }
                return _soapManager.AccessToken;
            }
        }

        protected override Dictionary<string, object> GetUrlParams(FileDownloadInfo fileInfo)
        {
            var info = fileInfo as StorageFileDownloadInfo;
            var urlParams = new Dictionary<string, object>();
            // EscapeDataString also encodes slashes, so "a/b c" is sent as "a%2Fb%20c".
            urlParams.Add("path", Uri.EscapeDataString(fileInfo.ServerPath));
            if (fileInfo.ZipGuid != Guid.Empty)
            {
                urlParams.Add("ZipGuid", fileInfo.ZipGuid);
            }
            if (info != null && !string.IsNullOrEmpty(info.Version))
            {
                urlParams.Add("version", info.Version);
            }
            // Sync actions are flagged so the server can tell them apart from user downloads.
            if (Item.IsSyncAction)
            {
                urlParams.Add("IsSync", true.ToString());
            }
            return urlParams;
        }

        protected override void BuildDownloadUrl(FileDownloadInfo fileInfo, out string destUrl, out bool isAd, out bool zip)
        {
            // The base URL and its isAd and zip outputs stay as they are unless the server is V13.
            // In that case destUrl alone is replaced by a REST-style path.
            base.BuildDownloadUrl(fileInfo, out destUrl, out isAd, out zip);

            if (_soapManager.IsV13)
            {
                var info = fileInfo as StorageFileDownloadInfo;
                if (info == null)
                {
                    return;
                }
                string driveAlias = _soapManager.ApiDrivesProvider.GetDriveId(info.StorageName);
                string serverPath = Regex.Replace(info.ServerPath, "^" + driveAlias + "://", "");
                serverPath = Uri.EscapeDataString(serverPath).Replace("%2F", "/");
                // A zip result takes priority over a version, and a version takes priority over
                // the plain item download.
                if (fileInfo.ZipGuid != Guid.Empty)
                {
                    destUrl = $"operations/{fileInfo.ZipGuid}/result/download";
                }
                else if (!string.IsNullOrEmpty(info.Version))
                { // 历史版本
                    destUrl = $"versions/{driveAlias}/download/{info.Version}/{serverPath}";
                }
                else
                {
                    destUrl = $"drive/{driveAlias}/items/download/{serverPath}";
                }
                var url = SettingsBase<Configuration>.Instance.UserSettings.Url;
                url += url.EndsWith("/") ? "" : "/";
                destUrl = url + destUrl;
            }
        }

        protected override long GetServerFileSize(FileDownloadInfo fileInfo, string destUrl, bool zip, bool isAd)
        {
            // Zip results take their size from the operation result, blocking on the call. Any
            // other case, or a failed result, falls back to the base size lookup.
            if (fileInfo.ZipGuid != Guid.Empty)
            {
                var soapResult = this._soapManager.OperationsApi.GetOperationResult(fileInfo.ZipGuid).Result;
                if (soapResult?.IsSuccess == true)
                {
                    return soapResult.Result.ResultFileInfo.fileSize;
                }
            }
            return base.GetServerFileSize(fileInfo, destUrl, zip, isAd);
        }
    }
}
