/*
 * Renames a folder in the local sync tree to follow a rename on the server, and keeps the
 * downloads store in step. DoRename and ProcessSyncFile both build the old and new paths under
 * RootPath and call ProcessRenameFolder; only DoRename asks it to commit. When nothing under the
 * folder is locked and the target is free, the folder is moved or deleted in one step. Otherwise
 * the target is created, each entry is moved through recursion or ProcessRenameFile, and the old
 * folder is deleted once all report SUCCESS. While paths are worked on they are marked in
 * FilesInProgressUtil, and a missing source becomes a queued download of the new server path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalsaRio.Log;
using Autofac;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using DorviVio.Windows.Common.Services;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Common;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Sync.Tasks.Remote {
	public class RenameFolderSyncTask: RenameFileSyncTask {
		/// <summary>
		/// Kept for InsertDownloadForNonExistingFolder, which enqueues the download item.
		/// </summary>
		readonly UploadQueueService _uploadQueueService;

		public RenameFolderSyncTask(
			FileActivitySyncItem item,
			CommonService commonService,
			IDriveFilesApi driveFilesApi,
			IFileActivityHandler fileActivityHandler,
			IDbContextHelper dbContextHelper,
			UploadQueueService uploadQueueService,
			IMessenger messenger)
			: base(item, commonService, driveFilesApi,fileActivityHandler,dbContextHelper,uploadQueueService,messenger) {
			IsRename = true;
			_uploadQueueService = uploadQueueService;
		}


		public override FileProcessResult DoRename()
		{
			var e = SyncItem.ESFile;
			var localPath = Path.Combine(RootPath, e.Name);
			var oldLocalPath = Path.Combine(RootPath, e.OldName);
			// Only this entry point sets doCommit, so it saves DownloadsDb itself; ProcessSyncFile
			// leaves saving to the caller's context.
			return ProcessRenameFolder(oldLocalPath, localPath, e, DownloadsDb, doCommit: true);
		}


		protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
		{
			var localPath = Path.Combine(RootPath, ESFile.Name);
			var oldLocalPath = Path.Combine(RootPath, ESFile.OldName);
			return ProcessRenameFolder(oldLocalPath, localPath, ESFile, dFiles);
		}


		FileProcessResult ProcessRenameFolder(string oldLocalPath, string localPath, ESFiles ESFile, DownloadsDbContext dFiles, List<FileInfo> _lockedFiles = null, bool doCommit = false) {
			Logger.LogI($"oldLocalPath - {oldLocalPath}, localPath - {localPath}");
			// With no source folder, the row is flagged with an error, a warning is sent, and a
			// download of the new server path is queued; SUCCESS is returned anyway.
			if (!Directory.Exists(oldLocalPath)) {
				dFiles.UpdateFile(new Files(ESFile), @file => {
					@file.Error = true;
					@file.ErrorMessage = new DirectoryNotFoundException().Message;
				});
				Logger.LogW($"!!! Error rename '{oldLocalPath}' to '{localPath}' - source not found!");
				_messenger.Send(new NotificationMessage(NotificationLevel.Warning, $"Error renaming local folder '{ESFile.OldName}' to '{ESFile.Name}'. Folder not found!") { Source = Item });
				var missingSite = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(ESFile.Name);
				InsertDownloadForNonExistingFolder(missingSite.GetServerPath(ESFile.OldName), missingSite.GetServerPath(ESFile.Name));
				return FileProcessResult.SUCCESS;
			}
			// Relative names come from cutting off RootPath, e.g. RootPath "C:\Sync\" and old path
			// "C:\Sync\A\B" give "A\B".
			var oldOnlineName = oldLocalPath.Substring(RootPath.Length);
			var newOnlineName = localPath.Substring(RootPath.Length);
			// A list passed in by a recursive call is reused, so locks found earlier, and a folder
			// whose move threw, steer this call to the per-entry path.
			var lockedFiles = _lockedFiles ?? FSUtil.GetLockedFilesInFolder(oldLocalPath);
			if (lockedFiles == null) lockedFiles = new List<FileInfo>();
			Logger.LogI($"lockedFiles - \n{string.Join("\n - ", lockedFiles.ConvertAll(lf => lf.FullName))}");

			var syncFolder = dFiles.FindOneSyncOptionsIsSyncedByUrl(ESFile.FileURL, false);
			// Fast path: no locked entry at or below the old folder, and either the target is
			// absent or the names differ only in case.
			if (lockedFiles.Find(f => f.FullName == oldLocalPath || f.FullName.StartsWith(oldLocalPath)) == null
				&& (!Directory.Exists(localPath) || oldOnlineName.Equals(newOnlineName, StringComparison.InvariantCultureIgnoreCase))) {
				try {
					FilesInProgressUtil.Instance.AddFileInProgress(oldOnlineName);
					if (oldOnlineName.Equals(newOnlineName, StringComparison.InvariantCultureIgnoreCase)) {
						FSUtil.MoveFile(oldLocalPath, localPath);
					}
					else if (Directory.Exists(oldLocalPath)) {
						// syncFolder's IsSynced picks between moving the local folder and deleting
						// it.
						if (syncFolder.IsSynced) {
							Directory.Move(oldLocalPath, localPath);
							Logger.LogI($"renamed successfully");
						}
						else {
							DeleteFile(oldLocalPath);
						}
					}
				}
				catch (Exception ex) {
					Logger.Error(ex);
					lockedFiles.Add(new FileInfo(oldLocalPath));
					return ProcessRenameFolder(oldLocalPath, localPath, ESFile, dFiles, lockedFiles, doCommit);
				}
				finally {
					FilesInProgressUtil.Instance.RemoveFileInProgress(oldOnlineName);
				}

				var site = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(oldOnlineName);
				var serverPath = site.GetServerPath(oldOnlineName);
				var newServerPath = site.GetServerPath(newOnlineName);
				// For a synced folder, rows under the old name are rewritten to the new names and
				// server paths. The row that is the folder itself gets Action 10, FileAction
				// CREATE and ESFile's server times.
				if (syncFolder.IsSynced) {
					dFiles.RenameAllFiles(oldOnlineName, newOnlineName, serverPath, 
						newServerPath, true, f => {
							if (f.Name == newOnlineName) {
								f.Action = 10;
								f.FileAction = QueueFileAction.CREATE;
								if(ESFile!=null)
								{
									f.ServerLMT = ESFile.ServerLMT;
									f.ServerCreationTime = ESFile.ServerCreationTime;
								}
													
							}
						}
					);
					dFiles.RenameAllFilesInProgress(oldOnlineName, newOnlineName, serverPath, 
						newServerPath, true, f => {
							if (f.Name == newOnlineName) {
								f.Action = 10;
								f.FileAction = QueueFileAction.CREATE;
								if(ESFile!=null)
								{
									f.ServerLMT = ESFile.ServerLMT;
									f.ServerCreationTime = ESFile.ServerCreationTime;
								}
													
							}
						}
					);
					dFiles.RenameAllFoldersSettings(serverPath, newServerPath);
					dFiles.RenameAllSyncOptions(serverPath, newServerPath);
				}
				else {
					dFiles.RemoveFile(ESFile.OldName, false);
					dFiles.RemoveFilesStartsWith(ESFile.OldName + "\\");
					dFiles.RemoveFileInProgress(ESFile.OldName, false);
					dFiles.RemoveFilesInProgressStartsWith(serverPath + "\\");
					dFiles.RemoveSyncOptions(serverPath);
					dFiles.RemoveSyncOptionsStartsWith(serverPath + Item.StorageItem.Root.StorageInfo.PathSeparator);
					dFiles.RemoveFolderSettings(serverPath);						
				}
				// Checks that the new server path exists. A SoapHandlerException, bare or inside
				// an AggregateException, queues a folder upload; any other inner exception makes
				// Handle throw a new AggregateException.
				try {
					DriveFilesApi.GetFileInfo(Item.StorageItem.Root.Title, newServerPath).Wait();
				}
				catch (SoapHandlerException ) {
					handleApiError(newServerPath);
				}
				catch (AggregateException ae) {
					ae.Handle(ex => {
						if (ex is SoapHandlerException shex) return handleApiError(newServerPath);
						return false;
					});
				}
			}
			else {
				// Per-entry path: each child's target swaps the prefix, e.g. old "C:\S\A", new
				// "C:\S\B" and entry "C:\S\A\x.txt" give "C:\S\B\x.txt".
				if (!Directory.Exists(localPath)) {
					Logger.LogI($"create target directory - {localPath}");
					Directory.CreateDirectory(localPath);
				}
				var lpaths = Directory.GetFileSystemEntries(oldLocalPath, "*", SearchOption.TopDirectoryOnly);
				bool isSubFilesProcessed = true;
				foreach (var lpath in lpaths) {
					var isDirectory = Directory.Exists(lpath);
					var tmp = localPath + lpath.Substring(oldLocalPath.Length);
					try {
						var relLpath = lpath.Substring(RootPath.Length);
						// An entry without a store row gets a new ESFiles carrying only its
						// relative name.
						var file = dFiles.FindOneFileByName(relLpath) ?? new ESFiles() { Name = relLpath };
						FilesInProgressUtil.Instance.AddFileInProgress(tmp.Substring(RootPath.Length));
						if (isDirectory)
							isSubFilesProcessed &= ProcessRenameFolder(lpath, tmp, file, dFiles, lockedFiles) == FileProcessResult.SUCCESS;
						else
							isSubFilesProcessed &= ProcessRenameFile(lpath, tmp, file, dFiles) == FileProcessResult.SUCCESS;
					}
					finally {
						FilesInProgressUtil.Instance.RemoveFileInProgress(tmp.Substring(RootPath.Length));
					}
				}
				if (isSubFilesProcessed)
					DeleteFile(oldLocalPath);
			}
			// Nested calls for subfolders leave doCommit false, so only an outer call started with
			// doCommit saves.
			if (doCommit)
				dFiles.SaveChanges();
			return FileProcessResult.SUCCESS;
		}

		/// <summary>
		/// Returns true so that AggregateException.Handle counts the inner exception as handled.
		/// </summary>
		bool handleApiError(string serverPath) {
			Logger.Info("renamed folder not exist on server, make upload it - " + serverPath);
			FileActivityHandler.AddToQueue(new FileActivitySyncItem(typeof(UploadFolderSyncTask), Item.StorageItem));
			return true;
		}

		/// <summary>
		/// The path is marked in progress around the delete. Any exception from the delete is
		/// caught and dropped, so the method returns normally either way.
		/// </summary>
		void DeleteFile(string path){
			FilesInProgressUtil.Instance.AddFileInProgress(path);
			try{
				WinApiProvider.DeleteFile(path);
			}
			catch {
				
			}
			finally{
				FilesInProgressUtil.Instance.RemoveFileInProgress(path);
			}
		}

		/// <summary>
		/// Builds a local-style name from the storage name and the server path minus the storage
		/// URL, with slashes turned into backslashes. For example, storage "Docs" with a remainder
		/// of "a/b" gives "Docs\a\b" and FileName "b".
		/// </summary>
		void InsertDownloadForNonExistingFolder(string OldPath, string NewPath)
		{
			var storage = Item.StorageItem.Root.StorageInfo.ToStorageConfig();
			var name = storage.Name + "\\" + NewPath.Substring(storage.Url.Length).Replace("/","\\");
			var fileToDownload = new ESFiles {
				FileAction = QueueFileAction.DOWNLOAD,
				Type = 1,
				Name = name,
				FileName = name.Substring(name.LastIndexOf("\\") + 1),
				FileURL = NewPath,
				EventSource = 200
			};
			_uploadQueueService.EnqueueUploadItems(new List<ESFiles> { fileToDownload }, null);
			var oldname = storage.Name + "\\" + OldPath.Substring(storage.Url.Length).Replace("/", "\\");
			// Drops rows whose names begin with the old path, built the same way as the new one.
			DownloadsDb.RemoveFilesStartsWith(oldname);			
		}

	}
}
