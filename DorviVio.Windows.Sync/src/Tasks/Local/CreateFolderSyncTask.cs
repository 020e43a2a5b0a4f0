/*
 * Creates a folder on the drive server for a folder found under the local sync root, then records
 * it in the downloads database as synced. ProcessSyncFile splits the item's URL into parent path
 * and title and calls the create-folder API. On an API error, handleApiError decides whether the
 * failure still counts as done: the folder may already exist, or the error code or SharePoint
 * details may match a known case. PostProcessSyncFile runs after processing and stores the file
 * and its sync options only when processing succeeded.
 */
using System;
using System.IO;
using System.Linq;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Soap;
using GalsaRio.Log;
using GalsaRio.Common.Utils;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common.Config;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Sync.Tasks.Local
{
    public class CreateFolderSyncTask : Local.LocalFileSyncTask
    {
        public CreateFolderSyncTask(DorviVio.Windows.Sync.Timers.FileActivitySyncItem item,
            CommonService commonService,
            IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            Services.SyncCommonService syncCommonService,
            IMessenger messenger) : 
            base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper, syncCommonService, messenger)
        {
            IsCheckDriveOverflow = true;
        }

        override protected EventIdSoapResult ProcessSyncFile(ESFiles ESFile)
        {
            EventIdSoapResult res = null;
            try
            {
                // Only acts when the folder still exists locally under RootPath; otherwise nothing
                // is sent and the method returns null.
                if (Directory.Exists(System.IO.Path.Combine(RootPath, ESFile.Name)))
                {

                    RootItem rootItem= Item.StorageItem.Root;
                    StorageInfo storageInfo = rootItem.StorageInfo;

                    string fullPath = ESFile.FileURL;
                    // Splits the server URL at its last separator, e.g. "Docs/Reports" with
                    // separator "/" gives parent "Docs" and title "Reports"; with no separator,
                    // title is the whole URL.
                    int pos = ESFile.FileURL.LastIndexOf(storageInfo.PathSeparator);
                    string parentURL = "";
                    string title = fullPath;

                    if (pos != -1)
                    {
                        // if File is in root folder - second paramter in create file API call should 
                        // be "" - empty string, not '/' character
                        parentURL = ESFile.FileURL.Substring(0, pos);
                        title = ESFile.FileURL.Substring(pos + 1);
                    }

                    // Blocks on the task with .Result, so a failed call surfaces as an
                    // AggregateException wrapping the SoapHandlerException, which the second catch
                    // below handles.
                    var soapResult = DriveFilesApi.CreateFolder(rootItem.Title, parentURL, title).Result;
                    res = new EventIdSoapResult
                    {
                        ErrorCode = soapResult.ErrorCode,
                        ErrorMessage = soapResult.ErrorMessage,
                        ErrorDetails = soapResult.ErrorDetails,
                        EventId = (int?)soapResult.Result?.EventId
                    };

                    // Server times are stamped with the current UTC time on this machine, not a
                    // time returned by the server, and are only set when the call returned without
                    // throwing.
                    ESFile.ServerLMT = DateTimeUtil.DateTimeToUnixTimestamp(DateTime.UtcNow);
                    ESFile.ServerCreationTime = ESFile.ServerLMT;
                }
            }
            catch (SoapHandlerException shex)
            {
                // A handled error leaves res null; an unhandled one is rethrown with its original
                // stack.
                if(!handleApiError(shex, ESFile.FileURL, ESFile.Name, Item.StorageItem.Root.StorageInfo.IsSharepoint))
                {
                    throw;
                }
            }
            catch(AggregateException ae)
            {
                // Handle rethrows a new AggregateException holding every inner exception for which
                // the lambda returns false, so non-SOAP errors and unhandled SOAP errors still
                // propagate.
                ae.Handle((_ex) =>
                {
                    SoapHandlerException shex = _ex as SoapHandlerException;
                    return shex != null && 
                    handleApiError(shex, ESFile.FileURL, ESFile.Name, Item.StorageItem.Root.StorageInfo.IsSharepoint);
                });
            }
            return res;
        }

        /// <summary>
        /// Returns true when the failed create should count as done; the caller then swallows the
        /// exception.
        /// </summary>
        private bool handleApiError(SoapHandlerException shex, string fileUrl, String relPath, bool isSharepoint)
        {
            bool ret = false;

            // First asks the server for the folder's info; if that call succeeds, the folder
            // exists and the result is true whatever the error code.
            try
            {
                DriveFilesApi.GetFileInfo(Item.StorageItem.Root.Title, fileUrl).Wait();
                ret = true;
                Logger.Warn("After unsuccessful create folder attempt is on server anyway.");
            }
            catch (Exception ex)
            {
                Logger.Warn("After unsuccessful create folder attempt cannot check if folder exist", ex);
            }
            // These codes add nothing, so the result stays whatever the server check above gave.
            if (shex.ErrorCode == -618 ||
                shex.ErrorCode == -657 ||
                shex.ErrorCode == -615 ||
                shex.ErrorCode == -616 ||
                shex.ErrorCode == -617 ||
                shex.ErrorCode == -631)
            {

            }
            else if (shex.ErrorCode == -626)
            {
                Logger.Warn("Triyng to create existing folder on storage. Path: {0}", relPath);
                // Code -626 is logged as creating a folder that already exists and is counted as
                // handled.
                ret = true;
            }
            else if (isSharepoint && shex.ErrorDetails.ToLower().Contains("method not allowed"))
            {
                Logger.Warn("Triyng to create existing folder on SharePoint/Office 365 storage. Path: {0}", relPath);
                ret = true;
            }
            return ret;
        }

        override protected void PostProcessSyncFile(bool isSuccess, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            // Base processing runs first, then the folder is stored only on success, with IsSynced
            // set so later passes treat its URL as synced.
            base.PostProcessSyncFile(isSuccess, ESFile, dFiles);
            // Mark file as syncronized
            if (isSuccess)
            {
                dFiles.AddFile(ESFile, false);
                dFiles.AddSyncOptions(new SyncOptions { FileUrl = ESFile.FileURL, IsFolder = ESFile.IsFolder, IsSynced = true });
            }
        }
    }
}
