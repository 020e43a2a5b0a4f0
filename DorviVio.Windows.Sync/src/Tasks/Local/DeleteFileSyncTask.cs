/*
 * Deletes a file on the server after a local delete event, unless a file of that name still exists
 * under the root path. ProcessSyncFile calls the drive API and blocks on the call. It passes any
 * background operation id to ProcessOperation. On failure it checks the server again, maps the
 * exception onto one SoapHandlerException code table, notifies by code, and then either swallows
 * or rethrows. PostProcessSyncFile lets the base class run first, and on success removes the
 * file's rows from the downloads store.
 */
using System;
using System.IO;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using DorviVio.Windows.Common.Services;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Sync.Tasks.Local {
	public class DeleteFileSyncTask: LocalFileSyncTask{

		public DeleteFileSyncTask(FileActivitySyncItem item,
			CommonService commonService,
			IDriveFilesApi driveFilesApi,
			IFileActivityHandler fileActivityHandler,
			IDbContextHelper dbContextHelper,
			SyncCommonService syncCommonService,
			IMessenger messenger)
			: base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper, syncCommonService, messenger) {
			IsDelete = true;
		}

		protected override EventIdSoapResult ProcessSyncFile(ESFiles ESFile) {
			EventIdSoapResult result = null;
			try {
				// If the name still resolves to a local file, the method returns null and makes no
				// server call.
				if (File.Exists(Path.Combine(RootPath, ESFile.Name))) {
					Logger.Warn("Attempt to delete existing file. Operation cancelled.");
					return result;
				}
				// Blocking on Result wraps API failures in an AggregateException, which the catch
				// block unwraps before testing types.
				result = DriveFilesApi.Delete(Item.StorageItem.Root.Title, ESFile.FileURL, true).Result;
				// Only a non-empty operation id is passed on; a null result or an empty Guid ends
				// the try block here.
				if (result != null && result.BackgroundOperationId != Guid.Empty)
					ProcessOperation(result.BackgroundOperationId);
			}
			catch (Exception ex) {
				// This flag alone decides whether the exception is rethrown at the end. It turns
				// true when the follow-up lookup fails with -619, -621 or -622, or when the
				// delete's own error falls into the second branch below.
				var ignoreError = false;
				try {
					// The lookup's value is unused; only whether it throws matters, and a
					// successful lookup leaves ignoreError false.
					var res = DriveFilesApi.GetFileInfo(Item.StorageItem.Root.Title, ESFile.FileURL).Result;
				}
				catch (Exception ex2) {
					ignoreError = (ex2 is AggregateException ? ex2.InnerException : ex2) is SoapHandlerException shEx && 
						(shEx.ErrorCode == -619 || shEx.ErrorCode == -621 || shEx.ErrorCode == -622);
					if(ignoreError)
						Logger.Warn("After unsuccessful delete attempt file is not on server anyway.");
					else
						Logger.Warn("After unsuccessful delete attempt cannot check file not exist on server.", ex2);
				}
				if (ex is AggregateException aggEx && aggEx.InnerException != null)
					ex = aggEx.InnerException;
				// A file-activity failure caused by a FileOperationException is recast so the same
				// code checks apply. A missing ResultCode becomes -10004, which matches none of
				// the branches below and so is rethrown.
				if (ex is FileActivityException && ex.InnerException is FileOperationException ex1) {
					ex = new SoapHandlerException(
						ex1.Status.Result, 
						ex1.Status.ResultCode ?? -10004, 
						ex1.Status.Result, "");
				}
				// Every branch sends a notification, but only the second clears the error. For
				// -830 the warning shows the next attempt number: after one earlier failure
				// FailedAttempts is 1, so it reads "Attempt - 2", and the exception is still
				// rethrown.
				if (ex is SoapHandlerException sex) {
					if (sex.ErrorCode == -618 || sex.ErrorCode == -657) {
						_messenger.Send(new NotificationMessage(NotificationLevel.Error, $"Error deleting file '{ESFile.Name}'. {sex.Message}") { Source = Item });
					}
					else if (sex.ErrorCode == -619 || sex.ErrorCode == -621 || sex.ErrorCode == -622 || 
						sex.ErrorDetails.StartsWith("The remote server returned an error: (404) Not Found", StringComparison.CurrentCultureIgnoreCase) ||
						sex.ErrorDetails.Contains("REQUEST URI TOO LONG")
					) /*не найдена папка при удалении*/{
						Logger.Warn("Triyng to delete non-existing folder on storage. Path: {0}", ESFile.Name);
						_messenger.Send(new NotificationMessage(NotificationLevel.Error, $"Error deleting file '{ESFile.Name}'. {sex.Message}") { Source = Item });
						ignoreError = true;
					}
					else if (sex.ErrorCode == -616 || sex.ErrorCode == -617 || sex.ErrorCode == -631) {
						_messenger.Send(new NotificationMessage(NotificationLevel.Error, $"Error deleting file '{ESFile.Name}'. {sex.Message}") { Source = Item });
					}
					else if (sex.ErrorCode == -830) {
						Logger.Warn("Triyng to delete checked out file. Path: {0}", ESFile.Name);
						_messenger.Send(new NotificationMessage(NotificationLevel.Warning, $"Error deleting file '{ESFile.Name}'. {sex.Message}. Attempt - {(Item.FailedAttempts + 1)}") { Source = Item });
					}
				}
				// A bare throw rethrows the exception first caught, with its stack, not the
				// unwrapped or converted value held in ex.
				if (!ignoreError)
					throw;
			}
			// If the Delete call itself failed and the error was ignored, result was never
			// assigned and null is returned.
			return result;
		}



		protected override void PostProcessSyncFile(bool isSuccess, ESFiles ESFile, DownloadsDbContext dFiles) {
			// The base step runs first. On success the rows matched by the file's name in both
			// file tables are removed, along with the sync options keyed by its URL.
			base.PostProcessSyncFile(isSuccess, ESFile, dFiles);
			if (isSuccess) {
				dFiles.RemoveFile(ESFile.Name, false);
				dFiles.RemoveFileInProgress(ESFile.Name, false);
				dFiles.RemoveSyncOptions(ESFile.FileURL);
			}
		}
	}
}
