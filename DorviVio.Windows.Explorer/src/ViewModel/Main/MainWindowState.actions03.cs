/*
 * Keeps the explorer's folder tree and file view in step with storage changes and navigation
 * requests. A storage-change message is moved onto the UI thread. There the tree and breadcrumbs
 * are rebuilt, and quick access, shared folders and the current folder are refreshed while
 * IsLoadingFolders is true. Navigation resolves a target item to a folder in FoldersTree, with
 * separate paths for shared and recycle-bin items. It then passes that folder and a selection to
 * SelectedFolderChangedExecute, which the refresh methods also use to reload the current view.
 */
using DorviVio.Windows.Explorer.Interfaces;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using GalsaRio.Common.Wpf.Commands;
using GalsaRio.PostSharp.Aspects;
using Microsoft.WindowsAPICodePack.Dialogs;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DorviVio.Windows.Common.Wpf.Messages;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
	public partial class MainWindowState
	{
		/// <summary>
		/// Rebuilds the folder tree from the changed storage list, on the UI thread.
		/// </summary>
		private void StoragesChangedMessageHandler(StoragesChangedMessage message)
		{
			// Invoke runs the rebuild synchronously on the application dispatcher, so the sending
			// thread waits until it completes.
			System.Windows.Application.Current.Dispatcher.Invoke(() => RefreshStoragesListInternal(message.Storages));
		}

		[Log]
		private void RefreshStoragesListInternal(List<StorageInfo> newStoragesList)
		{
			IsLoadingFolders = true;
			try
			{
				// Read before RefreshStorageList changes FoldersTree, so RefreshSharedInOut learns
				// whether the tree was empty beforehand, as on a first load.
				bool isEmpty = FoldersTree.Count == 0;
				_storageListHandler.RefreshStorageList(FoldersTree, Breadcrumbs, newStoragesList, thumbnailsTaskFactory);

				RefreshQuickAccess();

				RefreshSharedInOut(isEmpty);

				RefreshCurrentFolder();
			}
			finally
			{
				// The finally block clears the loading flag even when a refresh step throws.
				IsLoadingFolders = false;
			}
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

			// The handler runs when the queued task reports completion; until then the loop below
			// keeps this thread blocked, checking once a second.
			fileActivityItem.Finished += (item) => { isProcessed = true; };
			App.Instance.FileActivityHandler.AddToQueue(fileActivityItem);

			while (isProcessed == false)
			{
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
				// If the root is not an instance held in FoldersTree, the tree's root with the
				// same title is used instead. SingleOrDefault throws if two roots share that title
				// and yields null if none does.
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

			// Shared items are resolved by title rather than by FindParentFolder. The root's
			// Folders are taken from the item's own root, then each path segment after the first
			// descends one level. For example, "Shared\A\B" walks to A, then B, and ends at null
			// if a segment is missing.
			if (selectedFile is SharedRootItem || selectedFile is SharedFolderItem || rootItem?.Type == RootItemType.Shared)
			{
				var paths = selectedFile.RelativePath.Split('\\');
				parentSearchFolderItem = FoldersTree.FirstOrDefault(f => f.Title.Equals(selectedFile.Root.Title));
				if (parentSearchFolderItem != null)
				{
					parentSearchFolderItem.Folders = ((FolderItem)selectedFile.Root).Folders;
				}
				for (int i = 1; i < paths.Length && parentSearchFolderItem != null; i++)
				{
					parentSearchFolderItem = parentSearchFolderItem.Folders.FirstOrDefault(f => f.Title.Equals(paths[i]));
				}
			}
			else if (selectedFile is RecycleBinRootItem)
			{
				// An index of -1 means no matching root. Otherwise a new RecycleBinRootItem is
				// inserted at the top of that root's folders and becomes the target.
				var recycleBinRootItemIndex = _storageListHandler.FindRootItemIndexToInsert(FoldersTree, selectedFile.Root.Title, false, true);
				if (recycleBinRootItemIndex > -1)
				{
					var recycleBinRootItem = FoldersTree[recycleBinRootItemIndex];
					recycleBinRootItem.Folders.Insert(0, new RecycleBinRootItem() { Parent = selectedFile.Parent });
					parentSearchFolderItem = recycleBinRootItem.Folders[0];
				}
			}
			else if(parentSearchFolderItem == null && selectedFile is RootItem)
            {
				// A root item that has no resolved parent navigates to itself.
				parentSearchFolderItem = selectedFile as FolderItem;
            }

			if (parentSearchFolderItem != null)
			{
				var selectedFileItem = selectedFile;

				// A folder target is opened with the caller's selection. A file is replaced by a
				// new synced FileItem under the found folder, which becomes the only selected
				// item.
				bool isFolder = selectedFileItem is FolderItem;
				if (isFolder)
				{
					selectedFileItem = parentSearchFolderItem;
				}
				else
				{
					selectedFileItem = new FileItem(selectedFileItem.Title)
					{
						FileUrl = selectedFileItem.FileUrl,
						Parent = parentSearchFolderItem,
						IsSynced = true
					};
				}

				parentSearchFolderItem.IsFolderSelected = true;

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
			// In search mode the current search is rerun instead of reloading the folder.
			if (IsSearchMode)
			{
				SearchInStorage(SearchText);
            } 
			else
			{
				// The items selected now are passed on so the reload can keep the selection.
				var selectedFiles = FilesList.Where(f => f.IsSelected).ToList();
				SelectedFolderChangedExecute(CurrentFolder, selectedFiles, true, false);
			}
		}

		/// <summary>
		/// This overload always reloads the folder, even in search mode, and forwards
		/// IsLoadFromBackend.
		/// </summary>
		public void RefreshCurrentFolder(bool IsLoadFromBackend)
		{
			var selectedFiles = FilesList.Where(f => f.IsSelected).ToList();
			SelectedFolderChangedExecute(CurrentFolder, selectedFiles, true, false, IsLoadFromBackend);
		}
	}
}
