  /*
   * Handles drag-and-drop onto the main window's file list and folder tree, along with two small
   * helpers for keeping the tree and the loading flag in sync. DragOver and Drop resolve the drop
   * target the same way: the target folder, or the current folder when the pointer is over the
   * file list's empty area or its first cell, and that folder's root. DragOver then chooses an
   * effect, an adorner and a label such as "Copy to Docs"; the drop is refused when it sets no
   * effect. Drop takes one of three paths. Drive roots are reordered in place. Dragged shared or
   * storage items go to the paste command after the user confirms. Dropped files from outside the
   * application are uploaded after the user confirms.
   */
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Threading;

  using DorviVio.Windows.Common;
  using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
  using DorviVio.Windows.Explorer.Helpers;
  using DorviVio.Windows.FileActivity.ViewModel.Main;
  using DorviVio.Windows.LocalStore;

  using GongSolutions.Wpf.DragDrop;
  using GongSolutions.Wpf.DragDrop.Utilities;

  using GalsaRio.Log;

  namespace DorviVio.Windows.Explorer.ViewModel.Main
  {
    public partial class MainWindowState : IDropTarget
    {
      #region Helper functions
      /// <summary>
      /// Finds the instance of the folder that FoldersTree actually holds and removes it, falling
      /// back to the passed object. The chain from the folder up to its root is matched level by
      /// level: the root by Type and Title, then each child by Title. For Root "A" &gt; "X" &gt;
      /// "Y", treeItems becomes [A, X, Y], then A is found in FoldersTree, X in A.Folders and Y in
      /// X.Folders.
      /// </summary>
      void RemoveFolderItemFromFoldersTree(FolderItem folderItem)
      {
        List<FolderItem> treeItems = new List<FolderItem>();
        for (FolderItem item = folderItem; item != null; item = item.Parent)
        {
          // Inserting at index 0 while walking up the parents leaves the list ordered from the
          // root down.
          treeItems.Insert(0, item);
        }

        bool removed = false;
        if (treeItems.Count > 0 && treeItems[0] is RootItem)
        {
          RootItem rootItem = treeItems[0] as RootItem;
          // SingleOrDefault throws if two roots share both Type and Title, and at each later level
          // if two sibling folders share a Title.
          FolderItem _folderItem = FoldersTree.SingleOrDefault(r => r.Type == rootItem.Type && r.Title == rootItem.Title);
          for (int i = 1; i < treeItems.Count && _folderItem != null; i++)
          {
            _folderItem = _folderItem.Folders.SingleOrDefault(f => f.Title == treeItems[i].Title);
          }

          if (_folderItem != null)
          {
            // Removal is queued on the UI dispatcher and runs later, but `removed` is set at once.
            // If there is no current application or dispatcher, nothing is queued.
            Application.Current?.Dispatcher?.InvokeAsync(() => _folderItem.Parent.Folders.Remove(_folderItem));
            removed = true;
          }
        }

        // Reached when the chain does not start at a RootItem or a level has no match. The passed
        // item is then removed from its own parent's Folders.
        if (!removed)
          Application.Current?.Dispatcher?.InvokeAsync(() => folderItem.Parent.Folders.Remove(folderItem));
      }

      private void SharedFilesState_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        // Mirrors SharedFilesState.IsLoading into IsLoadingFiles; the property name is compared as
        // the string "IsLoading".
        if (sender == SharedFilesState && e.PropertyName.Equals(nameof(IsLoading)))
          IsLoadingFiles = SharedFilesState.IsLoading;
      }
      #endregion

      #region IDropTarget

      void IDropTarget.DragOver(DropInfo dropInfo)
      {
        // Drag-over events that arrive within MIN_DROP_INTERVAL of the drag's start return without
        // setting any effect.
        if (dropInfo.DragInfo != null && DateTime.Now - dropInfo.DragInfo.StartTime < DragInfo.MIN_DROP_INTERVAL)
          return;

        // Only the bound FilesList, the bound FoldersTree, or any FolderItem collection (tree
        // children) can be targets.
        if (((dropInfo.TargetCollection is ObservableCollection<StorageItem> && dropInfo.TargetCollection == FilesList) || 
             (dropInfo.TargetCollection is ObservableCollection<RootItem> && dropInfo.TargetCollection == FoldersTree) || 
             dropInfo.TargetCollection is ObservableCollection<FolderItem>))
        {
          IDataObject data = dropInfo.Data as IDataObject;
          FolderItem folderItem = dropInfo.TargetItem as FolderItem;
          FileItem fileItem = dropInfo.TargetItem as FileItem;

          // The current folder becomes the target when the list has no item under the pointer, the
          // item is a file in the current folder, there is no cell item, or the insert index is 0.
          if (dropInfo.TargetCollection == FilesList && (dropInfo.TargetItem == null ||
                                                         fileItem?.Parent == CurrentFolder ||
                                                         (dropInfo.VisualTargetCellItem != null && dropInfo.InsertCellIndex == 0) ||
                                                         dropInfo.VisualTargetCellItem == null))
            folderItem = CurrentFolder;

          // A root node in the tree is its own root; any other target folder supplies its Root.
          RootItem rootItem = dropInfo.TargetItem as RootItem;
          if (rootItem == null && folderItem != null)
            rootItem = folderItem.Root;

          string adornmentText = null;
          if (folderItem != null && rootItem != null && 
              (rootItem.Type == RootItemType.Storage || rootItem.Type == RootItemType.SharedStorage))
          {
            // User backup roots never accept drops. Only Storage and SharedStorage roots get an effect,
            // and without one the drop is refused.
            if (rootItem.StorageInfo?.IsUserBackup != true)
            {
              // Insert is used when hovering a file or the current-folder area of the list;
              // Highlight is used when hovering a folder node.
              Type dropTargetAdorner = (fileItem != null ||
                                        dropInfo.TargetCollection == FilesList && ((dropInfo.VisualTargetCellItem != null && dropInfo.InsertCellIndex == 0) ||
                                                                                   dropInfo.VisualTargetCellItem == null)) ? DropTargetAdorners.Insert : DropTargetAdorners.Highlight;
              // Either Ctrl key selects Copy; otherwise the default is Move. Cross-root drops are
              // changed to Copy further down.
              DragDropEffects dragDropEffect = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? DragDropEffects.Copy : DragDropEffects.Move;

              RootItem reordering = dropInfo.Data as RootItem;
              RootItem targetItem = dropInfo.TargetItem as RootItem;
              // A drive root dragged onto another root is accepted unless it already sits directly
              // below that target, where the drop would change nothing.
              if (reordering != null && reordering.IsDrive &&
                  targetItem != null && FoldersTree.IndexOf(reordering) != FoldersTree.IndexOf(targetItem) + 1)
              {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.TargetName = folderItem.Title;
                adornmentText = "Move";
              }
              else if (dropInfo.Data is SharedFileItem || dropInfo.Data is List<SharedFileItem>)
              {
                dropInfo.DropTargetAdorner = dropTargetAdorner;
                dropInfo.Effects = dragDropEffect;
                dropInfo.TargetName = folderItem.Title;
                adornmentText = dragDropEffect == DragDropEffects.Move ? "Move" : "Copy";
              }
              else if (dropInfo.Data is StorageItem || dropInfo.Data is List<StorageItem> || dropInfo.Data is List<FileItem> || dropInfo.Data is List<FolderItem>)
              {
                // Every payload shape is turned into one List<StorageItem>, so the checks below
                // work on a single type.
                List<StorageItem> items = null;
                if (dropInfo.Data is StorageItem)
                  items = new List<StorageItem>(new StorageItem[] { dropInfo.Data as StorageItem });
                else if (dropInfo.Data is List<StorageItem>)
                  items = dropInfo.Data as List<StorageItem>;
                else if (dropInfo.Data is List<FileItem>)
                  items = (dropInfo.Data as List<FileItem>).ConvertAll(f => (StorageItem)f);
                else if (dropInfo.Data is List<FolderItem>)
                  items = (dropInfo.Data as List<FolderItem>).ConvertAll(f => (StorageItem)f);
                // The first item's parent counts as the source for all items. A drop is refused
                // when it targets the source folder itself, or when the target is one of the
                // dragged items, such as a folder dropped onto itself.
                FolderItem sourceFolder = items.Count > 0 ? items[0].Parent : null;
                if (sourceFolder != null && sourceFolder.RelativePath != folderItem.RelativePath &&
                    !items.Exists(f => f.RelativePath == folderItem.RelativePath))
                {
                  // Roots are compared by Title. Dragging from root "A" to root "B" forces Copy
                  // even without Ctrl.
                  if (sourceFolder.Root == null || rootItem.Title != sourceFolder.Root.Title)
                    dragDropEffect = DragDropEffects.Copy;

                  dropInfo.DropTargetAdorner = dropTargetAdorner;
                  dropInfo.Effects = dragDropEffect;
                  dropInfo.TargetName = folderItem.Title;
                  adornmentText = dragDropEffect == DragDropEffects.Move ? "Move" : "Copy";
                }
              }
              else if (data != null)
              {
                // Accepts either a plain file list or the FileContents plus FileGroupDescriptorW
                // pair used for virtual files; both are labelled as an upload and always copied.
                if (data.GetDataPresent(DataFormats.FileDrop) ||
                    (data.GetDataPresent("FileContents") && data.GetDataPresent("FileGroupDescriptorW")))
                {
                  dropInfo.DropTargetAdorner = dropTargetAdorner;
                  dropInfo.Effects = DragDropEffects.Copy;
                  dropInfo.TargetName = folderItem.Title;
                  adornmentText = "Upload";
                }
              }
            }
          }


          // Builds the label from the verb and the target name, for example "Move to Reports".
          if (adornmentText != null)
            dropInfo.AdornmentLabel = string.Format("{0} to {1}", adornmentText, dropInfo.TargetName);
        }
      }


      /// <summary>
      /// Uses the same rule as DragOver: Ctrl gives Copy, otherwise Move. A source folder with no
      /// root, or whose root title differs from the target root's title, gives Copy.
      /// </summary>
      private DragDropEffects GetDragDropEffect(FolderItem folder0, RootItem rootItem)
      {
        DragDropEffects dropEffect = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? DragDropEffects.Copy : DragDropEffects.Move;
        if (folder0.Root == null || rootItem?.Title != folder0.Root.Title)
          dropEffect = DragDropEffects.Copy;

        return dropEffect;
      }

      /// <summary>
      /// Repeats DragOver's target resolution, then runs exactly one branch. These are the drive
      /// reorder, the shared-item paste, the storage-item paste and the external upload.
      /// </summary>
      void IDropTarget.Drop(DropInfo dropInfo)
      {
        Logger.Debug("dropInfo: {0}", dropInfo);

        if (((dropInfo.TargetCollection is ObservableCollection<StorageItem> && dropInfo.TargetCollection == FilesList) ||
             (dropInfo.TargetCollection is ObservableCollection<RootItem> && dropInfo.TargetCollection == FoldersTree) ||
             dropInfo.TargetCollection is ObservableCollection<FolderItem>))
        {
          IDataObject data = dropInfo.Data as IDataObject;
          FolderItem folderItem = dropInfo.TargetItem as FolderItem;
          FileItem fileItem = dropInfo.TargetItem as FileItem;

          if (dropInfo.TargetCollection == FilesList && (dropInfo.TargetItem == null ||
                                                         fileItem?.Parent == CurrentFolder ||
                                                         (dropInfo.VisualTargetCellItem != null && dropInfo.InsertCellIndex == 0) ||
                                                         dropInfo.VisualTargetCellItem == null))
            folderItem = CurrentFolder;

          RootItem rootItem = dropInfo.TargetItem as RootItem;
          if (rootItem == null && folderItem != null)
            rootItem = folderItem.Root;

          // This also accepts a target folder that has no root, which DragOver never lights up.
          // User backup roots are refused, as in DragOver.
          if ((rootItem != null && (rootItem.Type == RootItemType.Storage || rootItem.Type == RootItemType.SharedStorage) && rootItem.StorageInfo?.IsUserBackup != true) ||
              (rootItem == null && folderItem != null))
          {
            // Reordering applies only to drive roots dropped on a RootItem; other roots fall
            // through to the branches below.
            RootItem reordering = dropInfo.Data as RootItem;
            if (reordering != null && reordering.IsDrive)
            {
              RootItem targetItem = dropInfo.TargetItem as RootItem;
              if (targetItem != null)
              {
                // A drive dropped onto itself changes nothing.
                if (reordering.RelativePath.Equals(targetItem.RelativePath))
                  return;

                // Order4UI holds the group in its hundreds. A target at 205 is in group 2, so a
                // drive with Order 3 gets 203. Order.Value throws if Order has no value.
                int targetGroup = targetItem.Order4UI / 100;
                reordering.Order4UI = targetGroup * 100 + reordering.Order.Value;

                // The drive is removed before the target's index is read, so the insert puts it
                // directly after the target in the shortened list.
                FoldersTree.Remove(reordering);
                int index = FoldersTree.IndexOf(targetItem);
                FoldersTree.Insert(index + 1, reordering);
                // Renumbers every drive. Each drives-group header resets the base to its own
                // Order4UI and restarts the counter. Under a header at 200, the next two drives
                // get Order 1 and 2 and Order4UI 201 and 202. Drives before any header count from
                // ORDER_PINNED.
                int drivesStart = RootItem.ORDER_PINNED;
                index = 0;
                for (int i = 0; i < FoldersTree.Count; i++)
                {
                  RootItem item = FoldersTree[i];
                  if (item.IsDrivesGroup)
                  {
                    drivesStart = item.Order4UI;
                    index = 0;
                  }
                  else if (item.IsDrive)
                  {
                    item.Order = index;
                    item.Order4UI = drivesStart + index;
                    // Move availability depends on the new positions, so it is recomputed for each
                    // drive against the rebuilt tree.
                    _storageListHandler.SetMoveAvailability(item, FoldersTree);
                  }

                  index++;
                }

                // Saves the new drive properties, then returns so the drop is not also treated as
                // a paste.
                UpdateUserStorageProperties(FoldersTree.Where(f => f.IsDrive));
                return;
              }
            }

            if (dropInfo.Data is SharedFileItem || dropInfo.Data is List<SharedFileItem>)
            {
              List<SharedFileItem> items = null;
              if (dropInfo.Data is SharedFileItem)
                items = new List<SharedFileItem>(new SharedFileItem[] { dropInfo.Data as SharedFileItem });
              else
                items = dropInfo.Data as List<SharedFileItem>;
              // The mode follows the Effects that DragOver left on dropInfo. Move becomes Cut;
              // anything else becomes Copy.
              ClipboardMode mode = dropInfo.Effects == DragDropEffects.Move ? ClipboardMode.Cut : ClipboardMode.Copy;
              var effect = mode == ClipboardMode.Cut ? "move" : "copy";
              // The default button is No, and any answer but Yes cancels the drop.
              if (View.ShowMessageBox($"You are going {effect} file(s) to {folderItem.Title}. Proceed ?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

              var clip = new ClipboardItem()
              {
                Mode = mode,
                SharedItems = new ObservableCollection<SharedFileItem>(items)
              };
              // The paste command takes a two-element list: first the clipboard item, then the
              // target folder.
              var args = new List<object>() { clip, folderItem };
              _pasteCommand.Execute(args);
            }
            else if (dropInfo.Data is StorageItem || dropInfo.Data is List<StorageItem> || dropInfo.Data is List<FileItem> || dropInfo.Data is List<FolderItem>)
            {
              List<StorageItem> items = null;
              if (dropInfo.Data is StorageItem)
                items = new List<StorageItem>(new StorageItem[] { dropInfo.Data as StorageItem });
              else if (dropInfo.Data is List<StorageItem>)
                items = dropInfo.Data as List<StorageItem>;
              else if (dropInfo.Data is List<FileItem>)
                items = (dropInfo.Data as List<FileItem>).ConvertAll(f => (StorageItem)f);
              else if (dropInfo.Data is List<FolderItem>)
                items = (dropInfo.Data as List<FolderItem>).ConvertAll(f => (StorageItem)f);
              // Uses the same source-versus-target check as DragOver; when it fails, the drop does
              // nothing and shows no message.
              FolderItem sourceFolder = items.Count > 0 ? items[0].Parent : null;
              if (sourceFolder != null && sourceFolder.RelativePath != folderItem.RelativePath &&
                  !items.Exists(f => f.RelativePath == folderItem.RelativePath))
              {
                // If no effect was set by this point, it is worked out from the source folder and
                // the target root.
                if (dropInfo.Effects == DragDropEffects.None)
                  dropInfo.Effects = GetDragDropEffect(sourceFolder, rootItem);

                ClipboardMode mode = dropInfo.Effects == DragDropEffects.Move ? ClipboardMode.Cut : ClipboardMode.Copy;
                var effect = mode == ClipboardMode.Cut ? "move" : "copy";
                if (View.ShowMessageBox($"You are going {effect} file(s) to {folderItem.Title}. Proceed ?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                  return;

                var clip = new ClipboardItem()
                {
                  Mode = mode,
                  Items = new ObservableCollection<StorageItem>(items)
                };
                var args = new List<object>() { clip, folderItem };
                _pasteCommand.Execute(args);
              }
            }
            else if (data != null)
            {
              // FileDrop data holds the full paths of the dropped files and folders.
              if (data.GetDataPresent(DataFormats.FileDrop))
              {
                if (View.ShowMessageBox($"You are going upload file(s) to {folderItem.Title}. Proceed ?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                  return;
                string[] files = (string[])data.GetData(DataFormats.FileDrop);
                this.UploadFilesFromWindowsExplorer(folderItem, files);
              }
              else if (data.GetDataPresent("FileContents") && data.GetDataPresent("FileGroupDescriptorW"))
              {
                if (View.ShowMessageBox($"You are going upload file(s) to {folderItem.Title}. Proceed ?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                  return;

                // For virtual files, names come from the descriptor and contents from memory
                // streams. Both are passed on as parallel arrays.
                OutlookDataObject odo = new OutlookDataObject(data);
                string[] files = (string[])odo.GetData("FileGroupDescriptorW");
                var data0 = (System.IO.MemoryStream[])odo.GetData("FileContents");
                this.UploadFilesFromOutlook(folderItem, files, data0);
              }
            }
          }
        }
      }

      /// <summary>
      /// File or directory upload routine.
      /// </summary>
      /// <param name="files">List of full file names.</param>
      async void UploadFilesFromWindowsExplorer(FolderItem folderItem, string[] files)
      {
        // Because this is async void, Drop does not wait for it; the drop finishes while the
        // upload continues.
        if (files == null)
        {
          return;
        }

        // Task.Run builds the upload task on a thread-pool thread, so the UI thread is not
        // blocked.
        bool result = await Task.Run(async () => { await _uploadFileHelper.CreateUploadFilesTask(folderItem, files); return true; });
        if (!result)
        {
          return;
        }
      }

      async void UploadFilesFromOutlook(FolderItem folderItem, string[] files, System.IO.MemoryStream[] data)
      {
        if (files == null)
        {
          return;
        }

        // IsOnline is read on the thread-pool thread when the lambda runs.
        bool result = await Task.Run(async () => { await _pasteCommand.UploadFilesFromOutlook(folderItem, files, data, IsOnline); return true; });
        if (!result)
        {
          return;
        }
      }

      #endregion
    }
  }
