using DorviVio.Windows.Explorer.Interfaces;
using GongSolutions.Wpf.DragDrop;
using DorviVio.Windows.Explorer.ViewModel.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Desktop.Core.Support;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Support;
using DorviVio.Windows.Common.Support.Encryption;
using DorviVio.Windows.ContextMenu;
using DorviVio.Windows.ContextMenu.ViewModel.Actions;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Views;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Support;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Explorer.ViewModel.Services;
using GalsaRio.Common.Wpf.Commands;
using GalsaRio.PostSharp.Aspects;
using Microsoft.WindowsAPICodePack.Dialogs;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DorviVio.Desktop.UI.Core.ViewModel.Dialogs;
using DorviVio.Windows.Common.PipeServices;
using DorviVio.Windows.FileActivity.ViewModel.Main.RightPanel;
using DorviVio.Windows.Common.EasiConfig.Soap;
using DorviVio.Windows.Common.Runtime;
using DorviVio.Windows.Explorer.Services;
using DorviVio.Windows.Sync.Interface;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
	public partial class MainWindowState
	{
		[Log]
		private void RefreshStoragesListInternal(List<StorageInfo> newStoragesList)
		{
			IsLoadingFolders = true;
			try
			{
				// Captured before RefreshStorageList fills the tree, so RefreshSharedInOut can
				// tell a first load from a later refresh.
				bool isEmpty = FoldersTree.Count == 0;
				_storageListHandler.RefreshStorageList(FoldersTree, Breadcrumbs, newStoragesList, thumbnailsTaskFactory);

				RefreshQuickAccess();

				RefreshSharedInOut(isEmpty);

				RefreshCurrentFolder();
			}
			finally
			{
				IsLoadingFolders = false;
			}
		}

		public async void OpenPath(string path)
		{
			WaitState waitState = null;
			try
			{
				var storageItem = await PathServices.FindItem(path);
				var rootItem = GetRootStorageItem(storageItem);
				var rootIndex = FoldersTree.IndexOf(rootItem);

				// The wait state is shown only after the path is resolved, so a lookup failure
				// reaches the catch with nothing to dispose.
				waitState = View.ShowInfo(ApplicationResource.INFO003LoadingFilesList);
				IsSearchMode = false;

				// When the root of the found item is not in FoldersTree, navigation goes ahead
				// with the root as returned.
				if (rootIndex > -1)
				{
					// Swaps in a deep clone of the root so the tree slot holds a new instance, and
					// navigation below runs against that clone rather than the object found by
					// GetRootStorageItem.
					var newRootItem = (RootItem)FoldersTree[rootIndex].CloneAllLevels(true);
					FoldersTree[rootIndex] = newRootItem;
					rootItem = newRootItem;
				}

				NavigateToItem(storageItem, rootItem);
			}
			catch (Exception e)
			{
				View.ShowError(e.Message);
			}
			finally
			{
				waitState?.Dispose();
			}
		}

		public async void OpenUrl(string esUrl)
		{
			WaitState waitState = null;
			try
			{
				// The shared link is reduced to a file path first and then to a storage path; an
				// empty result falls through to opening the link externally.
				var path = EasiPath.GetPathFromEasiUrl(EasiPath.GetFilePathFromEasiUrl(esUrl));
				if (!string.IsNullOrEmpty(path))
				{
					var rootItem = App.Instance.MainWindowState?.GetRootStorageItem(path);
					waitState = View.ShowInfo(ApplicationResource.INFO003LoadingFilesList);
					// A false result means the item could not be found and a warning was already
					// shown, so the link is handed to the external opener as a fallback.
					if (await NavigateToFilePath(path, rootItem))
					{
						return;
					}
				}

				OpenExternalLink(esUrl);
			}
			catch (Exception e)
			{
				View.ShowError(e.Message);
			}
			finally
			{
				waitState?.Dispose();
			}
		}

		private async Task<bool> NavigateToFilePath(string filePath, RootItem rootItem)
		{
			// A null or empty path throws instead of returning false, so the caller's catch shows
			// an error and the external fallback is skipped.
			if (string.IsNullOrEmpty(filePath))
			{
				throw new Exception(ApplicationResource.ERR069CannotFindFilePath);
			}

			using (View.ShowInfo(ApplicationResource.INF010SearchingFileMessage))
			{
				try
				{
					var storageItem = await PathServices.FindItem(filePath);
					NavigateToItem(storageItem, rootItem);
					return true;
				}
				catch (Exception e)
				{
					View.ShowWarning(e.Message);
				}
			}

			return false;
		}

		private void RefreshSharedStorages(int? sharedDriveId = null, Guid? sharedDriveGuid = null)
		{
			bool isProcessed = false;
			var fileActivityItem = new FileActivityTimerItem(typeof(RefreshSharedStoragesTask))
			{
				Parameters = new RefreshSharedStoragesItemParameters()
				{
					SharedDriveId = sharedDriveId,
					SharedDriveGuid = sharedDriveGuid
				}
			};

			// The handler must be attached before queueing, otherwise a task that finishes quickly
			// could raise Finished before anyone listens.
			fileActivityItem.Finished += (item) => { isProcessed = true; };
			App.Instance.FileActivityHandler.AddToQueue(fileActivityItem);

			while (isProcessed == false)
			{
				// Blocks the calling thread with a one-second poll until the queued task raises
				// Finished; if Finished is never raised, this loop never returns.
				Task.Delay(1000).Wait();
			}
		}

		private FolderItem FindParentFolder(StorageItem selectedFile, RootItem rootItem = null, bool isCreateFolders = true)
		{
			FolderItem parentSearchFolderItem = null;

			var folderItem = rootItem;
			var selectedStorageFile = selectedFile;

			if (folderItem == null)
			{
				folderItem = selectedStorageFile.Root;
			}

			if (folderItem != null)
			{
				// The given root may be a stale instance, such as one replaced by a clone, so it
				// is matched again by title; SingleOrDefault throws if two roots share a title.
				if (!FoldersTree.Contains(folderItem))
				{
					var rootTitle = folderItem.Title;
					folderItem = FoldersTree.SingleOrDefault(f => f.Title.Equals(rootTitle));
				}

				parentSearchFolderItem = FolderItem.FindParentFolder(selectedStorageFile, folderItem, isCreateFolders, IsShareFolderSupported);
			}

			return parentSearchFolderItem;
		}

		public void NavigateToItem(StorageItem selectedFile, RootItem rootItem, List<StorageItem> selectedItems = null)
		{
			var parentSearchFolderItem = FindParentFolder(selectedFile, rootItem);

			if (selectedFile is SharedRootItem || selectedFile is SharedFolderItem || rootItem?.Type == RootItemType.SharedDocuments)
			{
				// Relative paths use backslashes and the first segment is the root itself, so the
				// walk starts at index 1; for "Drive\A\B" it steps into A and then B.
				var paths = selectedFile.RelativePath.Split('\\');
				parentSearchFolderItem = FoldersTree.FirstOrDefault(f => f.Title.Equals(selectedFile.Root.Title));
				// The tree root takes the folder list of the item's own root before the walk, so
				// the path segments resolve against those folders.
				parentSearchFolderItem.Folders = ((FolderItem)selectedFile.Root).Folders;
				for (int i = 1; i < paths.Length; i++)
				{
					parentSearchFolderItem = parentSearchFolderItem.Folders.FirstOrDefault(f => f.Title.Equals(paths[i]));
				}
			}
			else if (selectedFile is RecycleBinRootItem)
			{
				var recycleBinRootItemIndex = _storageListHandler.FindRootItemIndexToInsert(FoldersTree, selectedFile.Root.Title, false, true);
				if (recycleBinRootItemIndex > -1)
				{
					var recycleBinRootItem = FoldersTree[recycleBinRootItemIndex];
					// A fresh recycle-bin node is inserted at position 0 under the matching root
					// and becomes the folder to open.
					recycleBinRootItem.Folders.Insert(0, new RecycleBinRootItem() { Parent = selectedFile.Parent });
					parentSearchFolderItem = recycleBinRootItem.Folders[0];
				}
			}
			else if(parentSearchFolderItem == null && selectedFile is RootItem)
            {
				parentSearchFolderItem = selectedFile as FolderItem;
            }

			if (parentSearchFolderItem != null)
			{
				var selectedFileItem = selectedFile;

				bool isFolder = selectedFileItem is FolderItem;
				if (isFolder)
				{
					selectedFileItem = parentSearchFolderItem;
				}
				else
				{
					// A file is shown through a new FileItem whose parent is the resolved folder,
					// so the selection belongs to the folder being displayed.
					selectedFileItem = new FileItem(selectedFileItem.Title)
					{
						FileUrl = selectedFileItem.FileUrl,
						Parent = parentSearchFolderItem,
						IsSynced = true
					};
				}

				parentSearchFolderItem.IsFolderSelected = true;

				// For a folder the caller's selection is passed on unchanged, and it may be null;
				// for a file only the new FileItem is selected.
				var newSelectedItems = isFolder ? selectedItems : new List<StorageItem>() { selectedFileItem };

				SelectedFolderChangedExecute(parentSearchFolderItem, newSelectedItems);
			}
			else
			{
				View.ShowMessageBox($"Cannot find folder - {selectedFile.RelativePath}");
            }
		}

		[Log]
		public void RefreshCurrentFolder()
		{
			RefreshCurrentFolder(null);
		}

		[Log]
		public void RefreshCurrentFolder(object parameter)
		{
			if (IsSearchMode)
			{
				SearchInStorage(SearchText);
            } 
			else
			{
				// Keeps the current selection so a reload preserves it; in search mode the search
				// is run again instead.
				var selectedFiles = FilesList.Where(f => f.IsSelected).ToList();
				SelectedFolderChangedExecute(CurrentFolder, selectedFiles, true, false);
			}
		}

		public void RefreshCurrentFolder(bool IsLoadFromBackend)
		{
			var selectedFiles = FilesList.Where(f => f.IsSelected).ToList();
			SelectedFolderChangedExecute(CurrentFolder, selectedFiles, true, false, IsLoadFromBackend);
		}
	}
}
