/*
 * Deletes a folder on the server for a local delete event and then clears the folder's local
 * records. ProcessSyncFile will not run while the folder still exists on disk. It retries the
 * server delete while it fails with -848 and passes any background operation id to
 * ProcessOperation. On failure it probes the server with GetFileInfo and inspects the error code
 * to send notifications and to decide whether the failure counts as success; otherwise the
 * original exception is rethrown. PostProcessSyncFile runs the base post-processing and then, only
 * on success, removes the records for the folder and everything under it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Sync.Tasks.Local
{
    /// <summary>
	/// Local file sync task
	/// </summary>
	public class DeleteFolderSyncTask : LocalFileSyncTask
    {
        // *****************************************************************************

        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteFolderSyncTask(FileActivitySyncItem item, CommonService commonService, IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, SyncCommonService syncCommonService, IMessenger messenger) :
            base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper, syncCommonService, messenger)
        {
            IsDelete = true;
        }

        // *****************************************************************************

        protected override EventIdSoapResult ProcessSyncFile(ESFiles ESFile)
        {
            // Never assigned below, so every normal return, including after a successful delete,
            // returns null.
            EventIdSoapResult soapResult = null;

            try
            {
                // A folder that exists locally again is not deleted on the server: the method
                // returns normally without calling the API.
                if (Directory.Exists(Path.Combine(RootPath, ESFile.Name)))
                {
                    Logger.Warn("Attempt to delete existing folder. Operation cancelled.");
                    return soapResult;
                }

                // Returns true only for -848, after blocking the thread for 500 ms; false makes
                // the caller rethrow.
                Func<SoapHandlerException, bool> handleApiError = shex =>
                {
                    if (shex.ErrorCode == -848)
                    {
                        Task.Delay(500).Wait();
                        return true;
                    }

                    return false;
                };

                // Stays null until a delete call succeeds; a handled -848 error retries the
                // call.
                DeleteSoapResult res = null;
                var retryApi = false;
                do
                {
                    try
                    {
                        // Blocking with .Result wraps task faults in an AggregateException, which
                        // the second catch handles; the first catch only sees a
                        // SoapHandlerException thrown before the task is returned.
                        res = DriveFilesApi.Delete(((StorageItem)Item.StorageItem.Root).Title, ESFile.FileURL, true).Result;
                        retryApi = false;
                    }
                    catch (SoapHandlerException shex)
                    {
                        if (!handleApiError(shex))
                        {
                            throw;
                        }
                        retryApi = true;
                    }
                    catch (AggregateException ex)
                    {
                        // Handle tests each inner exception; if any is not a -848
                        // SoapHandlerException, it throws a new AggregateException holding those,
                        // which leaves the loop for the outer catch. Reaching the next line means
                        // every inner error was -848.
                        ex.Handle(_ex => _ex is SoapHandlerException shex && handleApiError(shex));
                        retryApi = true;
                    }
                }
                while (retryApi);

                if (res != null && res.BackgroundOperationId != Guid.Empty)
                {
                    ProcessOperation(res.BackgroundOperationId);
                }
            }
            catch (Exception ex)
            {
                // Becomes true when the GetFileInfo probe or the error code shows the folder is
                // already gone from the server; only then is the exception swallowed.
                var goodResult = false;

                // try to get info about file for like double checking
                try
                {
                    // If GetFileInfo succeeds, goodResult stays false; only a -620 or -621 failure
                    // marks the delete as effectively done.
                    DriveFilesApi.GetFileInfo(((StorageItem)Item.StorageItem.Root).Title, ESFile.FileURL).Wait();
                }
                catch (Exception ex3)
                {
                    SoapHandlerException shex3 = ex3 as SoapHandlerException;
                    // .Wait() wraps the fault in an AggregateException, so its first inner
                    // exception is checked as well.
                    if (ex3 is AggregateException && ex3.InnerException is SoapHandlerException shex4)
                    {
                        shex3 = shex4;
                    }

                    goodResult = shex3?.ErrorCode == -620 ||
                        shex3?.ErrorCode == -621;

                    if (goodResult)
                    {
                        Logger.Warn("After unsuccessful delete attempt folder is not on server anyway.");
                    }
                    else
                    {
                        Logger.Warn("After unsuccessful delete attempt cannot check folder not exist on server.", ex3);
                    }
                }

                // A fault from the delete loop arrives as an AggregateException, and only its
                // first inner exception is classified.
                Exception finEx = ex is AggregateException ? ex.InnerException : ex;
                FileActivityException finEx2 = finEx as FileActivityException;
                if (finEx2 != null)
                {
                    var finEx3 = finEx2.InnerException as FileOperationException;
                    if (finEx3 != null)
                    {
                        // Rewraps a file-operation failure so the code checks below apply; a
                        // missing ResultCode becomes -10004, which no branch matches.
                        finEx = new SoapHandlerException(finEx3.Status.Result, finEx3.Status.ResultCode ?? -10004, finEx3.Status.Result, "");
                    }
                }

                if (finEx is SoapHandlerException shEx)
                {
                    // Apart from the not-found branch, these branches only notify and leave
                    // goodResult as the probe set it.
                    if (shEx.ErrorCode == -618 || shEx.ErrorCode == -657)
                    {
                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error deleting folder '" + ESFile.Name + "'. " + shEx.Message)
                        {
                            Source = Item
                        });
                    }
                    else if (shEx.ErrorCode == -620 || shEx.ErrorCode == -621 || (shEx.ErrorDetails != null &&
                        (shEx.ErrorDetails.StartsWith("The remote server returned an error: (404) Not Found", StringComparison.CurrentCultureIgnoreCase) ||
                        shEx.ErrorDetails.Contains("REQUEST URI TOO LONG"))))
                    {
                        Logger.Warn("Triyng to delete non-existing folder on storage. Path: {0}", ESFile.Name);

                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error deleting folder '" + ESFile.Name + "'. " + shEx.Message)
                        {
                            Source = Item
                        });

                        goodResult = true;
                    }
                    else if (shEx.ErrorCode == -616 || shEx.ErrorCode == -617 ||
                        shEx.ErrorCode == -631)
                    {
                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error deleting folder '" + ESFile.Name + "'. " + shEx.Message)
                        {
                            Source = Item
                        });
                    }
                    else if (shEx.ErrorCode == -830)
                    {
                        Logger.Warn("Triyng to delete folder with checked out file(s) inside. Path: {0}", ESFile.Name);

                        // For example, with FailedAttempts at 2 the message reads 'Attempt - 3'.
                        _messenger.Send(new NotificationMessage(NotificationLevel.Warning, $"Error deleting folder '{ESFile.Name}'. {shEx.Message}. Attempt - {Item.FailedAttempts + 1}")
                        {
                            Source = Item
                        });
                    }
                }

                if (!goodResult)
                {
                    // Rethrows the caught exception unchanged, which for a failed delete is the
                    // AggregateException from the loop.
                    throw;
                }
            }

            return soapResult;
        }

        // *****************************************************************************

        protected override void PostProcessSyncFile(bool isSuccess, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            base.PostProcessSyncFile(isSuccess, ESFile, dFiles);

            if (isSuccess)
            {
                // Local records are keyed by backslash paths, so the second call removes every
                // descendant; the separator suffix keeps a sibling 'A2' from matching folder 'A'.
                dFiles.RemoveFile(ESFile.Name);
                dFiles.RemoveFilesStartsWith(ESFile.Name + "\\");

                // Sync options are keyed by server URL, so descendants are matched with the
                // storage's path separator; folder settings are removed only for the exact URL.
                dFiles.RemoveSyncOptions(ESFile.FileURL);
                dFiles.RemoveSyncOptionsStartsWith(ESFile.FileURL + Item.StorageItem.Root.StorageInfo.PathSeparator);

                dFiles.RemoveFolderSettings(ESFile.FileURL);
            }
        }

        // *****************************************************************************
    }
}
