/*
 * Exposes the main window's dialog, sharing, favourite, workflow and drive commands as properties
 * set only inside the class, plus two helpers. One helper focuses a breadcrumb text box, retrying
 * on the dispatcher if the first attempt fails. The other navigates from a favourite, history,
 * shared, watched or checked-out entry to its folder. It reads the entry's URL, title and folder
 * flag, resolves a storage root in FoldersTree, builds an item from them, finds that item's parent
 * folder and passes both to SelectedFolderChangedExecute.
 */
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Commands.SharedFiles;
using DorviVio.Windows.Explorer.Extensions;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using GongSolutions.Wpf.DragDrop;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
	[NotifyPropertyChanged]
	public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, GongSolutions.Wpf.DragDrop.IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
	{
		#region Commands
		/// <summary>
		/// Private setters mean these commands can be assigned only inside this partial class, so
		/// bindings read a fixed set after setup.
		/// </summary>
		public ICommand ShowSettingsCommand
		{
			get;
			private set;
		}

		public ICommand NewMainWindowCommand
		{
			get;
			private set;
		}

		public ICommand AddToBackupCommand
		{
			get; private set;
		}

		public ICommand ShowVersionsCommand
		{
			get;
			private set;
		}

		public ICommand ShowNotificationsCommand { get; private set; }

		public EditShareCommand EditShareCommand { get; private set; }

		public EditShareCommand CreateShareCommand { get; private set; }

		public ICommand ShowManagePermissionsCommand
		{
			get;
			private set;
		}

		public ICommand RemoveMyAccessCommand { get; private set; }

		public ICommand ShowPermissionsCommand
		{
			get;
			private set;
		}

		public ICommand ShowDriveInfoCommand
		{
			get;
			private set;
		}

		public ICommand TagDocumentsCommand
		{
			get;
			private set;
		}

		public ICommand ShowFileWatchCommand { get; private set; }

		public ICommand AddFavouriteItemsCommand { get; private set; }

		public ICommand DeleteFavouriteItemsCommand { get; private set; }

		public ICommand OpenFileLocationCommand
		{
			get;
			private set;
		}

		public ICommand OpenLocalFileLocationCommand { get; private set; }

		public ICommand ShowCreateWorkflowCommand { get; private set; }

		public ICommand ShowManageWorkflowsCommand { get; private set; }

		public ICommand ShowReviewShareRequestsCommand { get; private set; }

		public ICommand CloseUploadNoificationBannerCommand { get; private set; }

		public ICommand DriveGroupChangeCommand { get; private set; }

		public ICommand DriveMoveCommand { get; private set; }

		public ICommand DriveCategoryChangeCommand { get; private set; }

		public ICommand DriveResetOrderCommand { get; private set; }

		#endregion

		public IView View { get; private set; }

		#region Command Delegates
		private void FocusBreadCrumbsExecute(object obj)
		{
			System.Windows.Controls.TextBox brCrumbs = obj as System.Windows.Controls.TextBox;
			// When the immediate Focus call fails, the retry is queued at Input priority; it makes
			// the box visible first and then sets both logical and keyboard focus.
			if (!brCrumbs.Focus())
			{
				brCrumbs.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new ThreadStart(() =>
				{
					brCrumbs.Visibility = Visibility.Visible;
					brCrumbs.Focus();
					System.Windows.Input.Keyboard.Focus(brCrumbs);
				}));
			}
		}
		#endregion

		#region Helper

		void OpenFileLocation(object parameter)
		{
			var favouriteItem = parameter as FavouriteItemEx;
			var historyItem = parameter as HistoryFileInfoEx;
			var sharedItem = parameter as SharedFiles.SharedFileItem;
			var watchItem = parameter as WatchesItemEx;
			var checkedOutItem = parameter as CheckedOutItemEx;
			// Any parameter that is not one of the five entry types is ignored here.
			if (favouriteItem == null && historyItem == null && sharedItem == null && watchItem == null
				&& checkedOutItem == null)
				return;

			// The type checks run in a fixed order: favourite, history, watch, checked-out, and
			// finally shared, which is reached only when the other four are null.
			var fileUrl = favouriteItem != null ? favouriteItem.URL : historyItem != null ? historyItem.HistoryFileInfo.fileUrl : watchItem != null ? watchItem.TrackItem.fileUrl : checkedOutItem != null ? checkedOutItem.CheckedOutItem.Url : sharedItem.File.FileUrl;
			var title = favouriteItem != null ? favouriteItem.Title : historyItem != null ? historyItem.Title : watchItem != null ? watchItem.Title : checkedOutItem != null ? checkedOutItem.Title : sharedItem.File.Title;
			// A checked-out entry always counts as a file here, whatever its target actually is.
			var isFolder = favouriteItem != null ? favouriteItem.IsFolder : historyItem != null ? historyItem.IsFolder : watchItem != null ? watchItem.IsFolder : checkedOutItem == null ? sharedItem.IsFolder : false;

			// The first Storage or SharedStorage root whose storage URL prefixes the file URL wins, so
			// overlapping root URLs resolve in FoldersTree order.
			var rootItem = FoldersTree.FirstOrDefault(r => (r.Type == RootItemType.Storage || r.Type == RootItemType.SharedStorage) && fileUrl.StartsWith(r.StorageInfo?.Url));
			// The fallback matches URLs that begin with the drive ID text rather than with a
			// storage URL.
			if (rootItem == null)
			{
				rootItem = FoldersTree.FirstOrDefault(r => (r.Type == RootItemType.Storage || r.Type == RootItemType.SharedStorage)
					&& fileUrl.StartsWith(r.StorageInfo?.DriveId.ToString()));

				if (rootItem != null)
				{
					// The cut removes the drive ID plus two more characters. For example, with a
					// 36-character ID the path is kept from index 38 onward.
					fileUrl = fileUrl
						.Substring(rootItem.StorageInfo.DriveId.ToString().Length + 2);
				}
			}

			// The folder flag picks FolderItem or a plain StorageItem; both carry the title and
			// the possibly trimmed URL.
			var storageItem = !isFolder ? new StorageItem(title) { FileUrl = fileUrl }
				: new FolderItem(title) { FileUrl = fileUrl } as StorageItem;
			// If neither lookup matched, rootItem is still null when it is passed here.
			FolderItem folderItem = FolderItem.FindParentFolder(storageItem, rootItem, true, false);
			// The parent folder becomes the selection target, with the new item as the only entry
			// in its list.
			SelectedFolderChangedExecute(folderItem, new List<StorageItem> {
				storageItem}, false, false, false);
		}

		#endregion

	}
}
