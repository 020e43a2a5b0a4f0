using System;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Desktop.Core.State;
using MvvmLight.Messaging;
using DorviVio.Windows.Explorer.Helper;
using System.ComponentModel;
using GongSolutions.Wpf.DragDrop;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DorviVio.Desktop.Core;
using DorviVio.Desktop.Core.Request.Local;
using DorviVio.Desktop.Core.Response.Local;
using DorviVio.Desktop.UI.Core.Message;
using DorviVio.Desktop.UI.Core.Message.Local;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using Telerik.Windows.Controls.TreeListView;
using DorviVio.Desktop.ApiClient.Js.Request;
using DorviVio.Desktop.ApiClient.Js.Response;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Message;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Util;
using DorviVio.Windows.Download;
using DorviVio.Windows.Explorer.Ui.Dialog;
using DorviVio.Windows.Explorer.ViewModel.Main.FilesView;
using DorviVio.Windows.Explorer.ViewModel.Main.NavigationView;
using DorviVio.Windows.Explorer.Ui;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Ui.Menu;
using GalsaRio.Log;
using GalsaRio.PostSharp;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using Telerik.Windows.Data;
using UiControls = DorviVio.Windows.Explorer.Ui;
using UiItems = DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Explorer.Messages;
using GongSolutions.Wpf.DragDrop.Utilities;
using DorviVio.Desktop.ApiClient;
using DorviVio.Desktop.Core.Stats;
using DorviVio.Desktop.UI.Support.Messages;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.Interfaces;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Handles download activity messages. A message that is neither DownloadStarted nor
        /// DownloadEnded is treated as a progress update.
        /// </summary>
        async void Download_Sent(object obj)
        {
            if (obj is FileActivityMessage message)
            {
                if(message.Message is DownloadStarted)
                {
                    // Only starts with a positive id are tracked, because later messages can be
                    // matched only by that id.
                    if (message.Id > 0)
                    {
                        Logger.Debug($"DownloadStarted: {message.Message.ToString()}");
                        var item = new FileActivityItem(message.Message)
                        {
                            ActivityId = message.Id,
                            IsOnline = this.IsOnline
                        };
                        // The newest download goes first in the queue.
                        TasksQueue.Insert(0, item);
                        UpdateTaskbarItem(item, FileActivityTaskChange.Added);
                    }
                }
                else if(message.Message is DownloadEnded)
                {
                    // Ended and progress messages are matched to the queued item by ActivityId.
                    // Messages for an id that was never queued (for example, a start with Id <= 0)
                    // are ignored.
                    var item = TasksQueue.FirstOrDefault(i => i.ActivityId == message.Id);
                    if (item != null)
                    {
                        _ = Task.Run(() =>
                          {
                              // Finished items linger so the user can still see them: 30 seconds
                              // when the item has a download menu to act on, 10 seconds otherwise.
                              // The wait runs on a pool thread, so the UI thread is never blocked.
                              Task.Delay(TimeSpan.FromSeconds(item.HasDownloadMenu ? 30 : 10)).Wait();
                              // TasksQueue is changed only on the UI thread, so removal is posted
                              // to the dispatcher. Application.Current can be null during
                              // shutdown, and then the item is left in place.
                              Application.Current?.Dispatcher.InvokeAsync(() => TasksQueue.Remove(item));
                          });
                    }
                }
                else
                {
                    Logger.Debug($"DownloadProgress: {message.Message.ToString()}");
                    var item = TasksQueue.FirstOrDefault(i => i.ActivityId == message.Id);
                    if(item != null)
                    {
                        item.Message = message.Message;
                        UpdateTaskbarItem(item, FileActivityTaskChange.UpdateProgress);
                    }
                }
            }
        }

        public async Task<bool> NavigateToFilePath(RootItem rootItem, string filePath)
        {
            // Path lookup is supported only for OneDriveBusiness and SharePoint roots. Any other
            // type returns false without a server call.
            if (rootItem.Type != RootItemType.OneDriveBusiness && rootItem.Type != RootItemType.SharePoint)
            {
                return false;
            }

            try
            {
                var getFileInfoResult = await SoapManager.Instance.DriveFilesApi.GetFileInfo(rootItem.Title, filePath);
                var fileInfo = getFileInfoResult.Result;

                StorageItem selectedItem = null;
                // An empty path means the root itself, so the returned file info is not used.
                if (string.IsNullOrEmpty(filePath))
                {
                    selectedItem = rootItem;
                }
                else
                {
                    if (fileInfo.IsFolder)
                    {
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

                // Navigation happens even when the lookup reports failure. The return value tells
                // the caller whether the lookup succeeded.
                NavigateToItem(selectedItem, rootItem);
                return getFileInfoResult.IsSuccess;
            }
            catch (SoapHandlerException ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        void Messenger_ToggleSelectItems(ToggleSelectItemsMessage obj)
        {
            if (SelectedFolder?.Files != null)
            {
                // True selects every file in the selected folder. Otherwise, only the rows already
                // in SelectedFiles stay selected.
                var storageItems = obj.Message == true ? SelectedFolder.Files.Cast<StorageItem>().ToList() : SelectedFiles.Cast<StorageItem>().ToList();
                // Every row in the grid source is set, so rows missing from the list are
                // deselected.
                foreach (var f in View.GetDataGridSource())
                {
                    f.IsSelected = storageItems.Contains(f);
                }
            }
        }
    }
}
