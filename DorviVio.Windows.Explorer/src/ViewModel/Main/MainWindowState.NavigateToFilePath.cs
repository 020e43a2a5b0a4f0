/*
 * Resolves a server path under a storage root into a folder or file item and navigates to it, and
 * syncs row selection in the file list with a chosen set of items. NavigateToFilePath asks the
 * drive files API about the path and builds a FolderItem or FileItem from the reply, or uses the
 * root itself for an empty path, then passes it to NavigateToItem. The toggle handler reacts to a
 * messenger message by rewriting IsSelected on each row of FilesList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using GongSolutions.Wpf.DragDrop;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DorviVio.Desktop.Core;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using Telerik.Windows.Controls.TreeListView;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Messages;
using GalsaRio.Log;
using GalsaRio.PostSharp;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using Telerik.Windows.Data;
using UiItems = DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Explorer.Messages;
using GongSolutions.Wpf.DragDrop.Utilities;
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.Interfaces;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel, INotifyPropertyChanged
    {
        public async Task<bool> NavigateToFilePath(RootItem rootItem, string filePath)
        {
            // Path lookup is supported only for Storage and SharedStorage roots. Any other
            // type returns false without a server call.
            if (rootItem.Type != RootItemType.Storage && rootItem.Type != RootItemType.SharedStorage)
            {
                return false;
            }

            try
            {
                // The root's Title names the storage on the server, and the call is made even when
                // filePath is empty.
                var getFileInfoResult = await SoapManager.Instance.DriveFilesApi.GetFileInfo(rootItem.Title, filePath);
                var fileInfo = getFileInfoResult.Result;

                StorageItem selectedItem = null;
                // A null or empty path selects the root itself, so fileInfo is not read in that
                // case.
                if (string.IsNullOrEmpty(filePath))
                {
                    selectedItem = rootItem;
                }
                else
                {
                    if (fileInfo.IsFolder)
                    {
                        // Only folder items receive IsShareFolderSupported from this state; file
                        // items leave it unset.
                        selectedItem = new FolderItem(fileInfo.FileName)
                        {
                            FileUrl = fileInfo.ServerPath,
                            IsShareFolderSupported = IsShareFolderSupported
                        };
                    }
                    else
                    {
                        selectedItem = new FileItem(fileInfo.FileName)
                        {
                            FileUrl = fileInfo.ServerPath,
                        };
                    }
                }

                // The returned flag comes from the API result's IsSuccess, not from the navigation
                // step.
                NavigateToItem(selectedItem, rootItem);
                return getFileInfoResult.IsSuccess;
            }
            catch (SoapHandlerException ex)
            {
                // Only SoapHandlerException is caught here, and it ends in false; other exceptions
                // reach the awaiting caller.
                Logger.Error(ex);
            }

            return false;
        }

        void Messenger_ToggleSelectItems(ToggleSelectItemsMessage obj)
        {
            if (CurrentFolder?.Files != null)
            {
                // A Message of true targets every file in CurrentFolder, and any other value keeps
                // the current selection; ToList fixes the set before the loop changes IsSelected.
                var storageItems = obj.Message == true ? CurrentFolder.Files.Cast<StorageItem>().ToList() : SelectedFiles.Cast<StorageItem>().ToList();
                foreach (var f in FilesList)
                {
                    // Rows outside the set are deselected, so with Message true every row ends up
                    // selected.
                    f.IsSelected = storageItems.Contains(f);
                }
            }
        }
    }
}
