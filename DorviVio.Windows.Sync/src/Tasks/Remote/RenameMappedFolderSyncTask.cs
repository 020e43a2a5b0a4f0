/*
 * Moves a mapped folder that is a reparse point from its old local path to its new one. It sends a
 * window message before and after the move and renames cached file rows to the new relative path.
 * A missing source, or an ordinary directory, returns SUCCESS with nothing changed.
 * PostProcessSyncFile is overridden empty, so nothing runs after processing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.ContextMenuEx.Model;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Exceptions;
using GalsaRio.Common.Utils;
using GalsaRio.Common;

namespace DorviVio.Windows.Sync.Tasks.Remote {
	public class RenameMappedFolderSyncTask : RemoteFileSyncTask {
		public RenameMappedFolderSyncTask(FileActivitySyncItem item,
			CommonService commonService,
			IDriveFilesApi driveFilesApi,
			IFileActivityHandler fileActivityHandler,
			IDbContextHelper dbContextHelper,
			IMessenger messenger)
			: base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper, messenger) {
		}

		protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles) {
			return ProcessRenameMappedFolder(ESFile, dFiles);
		}

        FileProcessResult ProcessRenameMappedFolder(ESFiles ESFile, DownloadsDbContext dFiles) {
			string oldLocalPath = ESFile.MappedFolderOldPath;
			string newLocalPath = ESFile.MappedFolderNewPath;
			if (!Directory.Exists(oldLocalPath))
				return FileProcessResult.SUCCESS;
			// Only reparse points are handled; a plain directory at the old path falls through to
			// SUCCESS untouched.
			if ((File.GetAttributes(oldLocalPath) & FileAttributes.ReparsePoint) != 0) {
				// RootPath ends in a separator, so the relative names start without one, as the
				// cached names do.
				var path0 = oldLocalPath.Substring(RootPath.Length);
				var path1 = newLocalPath.Substring(RootPath.Length);
				// Only the new name is marked here, yet the finally block unmarks both names.
				FilesInProgressUtil.Instance.AddFileInProgress(path1);
				try {
					// The first message carries the root title and the old path as XML; the
					// second, after the move, passes newLocalPath as its data.
					var mf = new ExplorerDataItem { Extra = Item.StorageItem.Root.Title, Files = new List<string> { oldLocalPath } };
					string strData = XmlUtil.SerializeToXml(mf, true);
					WinApiProvider.SendMessageBool(WinApiProvider.FindWindow(null, "@@MELNOLIX ShareSyncWin@@"), 1043u, 0, strData);
					// A fixed one-second pause separates the first message from the move.
					Thread.Sleep(1000);
					FSUtil.MoveFile(oldLocalPath, newLocalPath);
					mf.Files = new List<string> { newLocalPath };
					strData = XmlUtil.SerializeToXml(mf, true);
					WinApiProvider.SendMessageBool(WinApiProvider.FindWindow(null, "@@MELNOLIX ShareSyncWin@@"), 1032u, 0, newLocalPath);
					// Matches the folder row and rows below it by name or name plus backslash,
					// e.g. path0 "M" and path1 "N" turn "M\x" into "N\x"; no save is called in
					// this method.
					var files = dFiles.FindAllFiles(f => f.Name == path0 || f.Name.StartsWith(path0 + "\\"));
					if (files != null) {
						foreach (var f in files)
							f.Name = f.Name.Replace(path0, path1);
					}
				}
				finally {
					FilesInProgressUtil.Instance.RemoveFileInProgress(path0);
					FilesInProgressUtil.Instance.RemoveFileInProgress(path1);
				}
			}
			return FileProcessResult.SUCCESS;
		}

        /// <summary>
        /// Left empty, so the base post-processing does not run for this task.
        /// </summary>
        protected override void PostProcessSyncFile(FileProcessResult result, ESFiles ESFile, DownloadsDbContext dFiles) {
		}
	}
}
