/*
 * Handles view and sort mode changes for the shared-files list, opens Explorer on selected
 * shared-out files, sends downloads by mode, groups shared items by file URL, and loads the files
 * under the current parent item. A view mode switch saves the selection first and restores it
 * afterwards. Sort mode is either replaced with a new instance or changed in place by the grid
 * callback. The getter and setter pairs at the end pass values straight to their backing members.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using NLog;
using GalsaRio.Common;
using PostSharp.Patterns.Model;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using System.Threading.Tasks;
using System.IO;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    public partial class SharedFilesUCState
    {
        #region

        /// <summary>
        /// The selection is captured before the mode changes, because switching view mode can
        /// change which list is bound. The finally block then restores selection even if the setter
        /// throws.
        /// </summary>
        private void ChangeFilesViewMode(FilesViewMode mode)
        {
            var selItems = SelectedFiles;
            var selItem = SelectedFile;

            try
            {
                FilesViewMode = mode;
            }
            finally
            {
                // ToList snapshots the collection. Each item's IsSelected is recomputed from the
                // captured list, so items not in it are cleared.
                SharedFiles.ToList().ForEach(f => f.IsSelected = selItems.Contains(f));
                // The single selected file is kept only if it is a SharedFileItem that is still
                // marked selected after the restore; otherwise it becomes null.
                SelectedFile = (selItem as SharedFileItem)?.IsSelected == true ? selItem : null;
            }
        }

        /// <summary>
        /// modeValue holds either a sort type or a direction, and any other value is ignored. A new
        /// SharedFilesSortMode is assigned each time, and its other half is copied from the current
        /// mode.
        /// </summary>
        private void ChangeFilesSortMode(object modeValue)
        {
            if (modeValue is SharedFilesSortModeType)
            {
                FilesSortMode = new SharedFilesSortMode { Type = (SharedFilesSortModeType)modeValue, SortDirection = FilesSortMode.SortDirection };
            }
            else if (modeValue is ListSortDirection)
            {
                FilesSortMode = new SharedFilesSortMode { Type = FilesSortMode.Type, SortDirection = (ListSortDirection)modeValue };
            }
        }

        /// <summary>
        /// Unlike ChangeFilesSortMode, this changes the existing FilesSortMode object in place. An
        /// empty or unrecognised member path leaves Type unchanged.
        /// </summary>
        public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
        {
            if (!string.IsNullOrEmpty(sortMemberPath))
            {
                if ("FileTitle".Equals(sortMemberPath))
                {
                    FilesSortMode.Type = SharedFilesSortModeType.ByName;
                }
                else if ("File.Modified".Equals(sortMemberPath))
                {
                    FilesSortMode.Type = SharedFilesSortModeType.ByModified;
                }
                else if ("File.Size".Equals(sortMemberPath))
                {
                    FilesSortMode.Type = SharedFilesSortModeType.BySize;
                }
                else if ("UserFullName".Equals(sortMemberPath))
                {
                    FilesSortMode.Type = SharedFilesSortModeType.ByUser;
                }
                else if ("ExpireAt".Equals(sortMemberPath))
                {
                    FilesSortMode.Type = SharedFilesSortModeType.ByExpiry;
                }
            }

            // The direction is applied even when the member path was empty or unrecognised, and a
            // null direction is stored as is.
            FilesSortMode.SortDirection = sortDirection;
        }
        #endregion

        #region
        /// <summary>
        /// Only SharedOut mode sets a path, starting at the root, so in other modes nothing is
        /// opened. Each selected item that is not an up-level item is looked up in the downloads
        /// database by its link.
        /// </summary>
        private void GotoFolderExecute(object parameter)
        {
            IList<object> items = parameter as IList<object>;
            var shareIds = new List<string>(); //这选中的所有路径
            var path = "";
            if (Mode == SharedFilesMode.SharedOut)
            {
                path = CommonService.Instance.RootPath;
                if (items != null)
                {
                    var db = DbContextHelper.Instance.DownloadsDb;
                    // The foreach casts every element to SharedFileItem, so an element of any
                    // other type throws InvalidCastException.
                    foreach (SharedFileItem fi in items)
                    {
                        if (!fi.IsUpLevelItem)
                        {
                            var f = db.FindOneFileByUrl(fi.Link);
                            if (f != null)
                            {
                                // Items with no database record are skipped, so they are not
                                // selected in Explorer.
                                shareIds.Add(System.IO.Path.Combine(path, f.Name));
                            }
                        }
                    }

                    // For example, with Names a.txt and sub\b.txt under root R, shareIds is
                    // [R\a.txt, R\sub\b.txt] and the path becomes R. If the order were reversed,
                    // the path would be R\sub.
                    if (shareIds.Count > 0)
                    {
                        //以选中的其中一个为基础 设置 打开的 文件夹
                        path = System.IO.Path.GetDirectoryName(shareIds[0]);
                    }
                }


            }
            if (!string.IsNullOrEmpty(path))
            {
                //打开 对应文件或文件夹 开始
                if (!Directory.Exists(path))
                {
                    // If the chosen folder no longer exists, the root is opened instead, but the
                    // same shareIds are still passed for selection.
                    path = CommonService.Instance.RootPath;
                }

                if (shareIds.Count > 0)
                {
                    GalsaRio.Common.WinApiProvider.OpenFolderAndSelectFiles(path, shareIds.ToArray());
                }
                else
                {
                    // With nothing resolved, Explorer opens rooted at the path and no files are
                    // selected.
                    System.Diagnostics.Process.Start("explorer.exe", $"/root,\"{path}\"");
                }
            }
        }
        /// <summary>
        /// 下载Sharedfiles文件 云
        /// </summary>
        private void DownloadSharedFilesExecute(SharedFileItem selectedItem)
        {
            // Shared-out files are opened by their URL and size; requests and their files go
            // through the requests' download command; files shared with the user go through the
            // download command.
            if (Mode == SharedFilesMode.SharedOut)
            {
                // If parentViewModel is null, nothing happens.
                parentViewModel?.OpenFileByUrl(selectedItem.File.FileUrl, selectedItem.File.Size);
            }
            else if (Mode == SharedFilesMode.UploadRequests)
            {
                DownloadRequestedFilesCommand.Execute(selectedItem);
            }
            else
            {
                // The single item is wrapped in a List<object>, the same shape GotoFolderExecute
                // reads from its parameter.
                DownloadSharedFileCommand.Execute(new[] { selectedItem }.ToList<object>());
            }
        }

        /// <summary>
        /// 排序文件 分组用
        /// </summary>
        public static List<SharedFileItem> ConvertForGrouping(List<SharedFileItem> sharedFiles)
        {
            //排序 首先按照 文件FileUrl 进行排序
            sharedFiles.Sort((sf1, sf2) =>
            {
                // The caller's list is sorted in place, by FileUrl and then by UserFullName, so
                // entries for the same URL are adjacent.
                var n = sf1.File.FileUrl.CompareTo(sf2.File.FileUrl);
                if (n == 0)
                {
                    return sf1.UserFullName.CompareTo(sf2.UserFullName);
                }
                return n;
            });

            var allItems = new List<SharedFileItem>();
            var groupItems = new List<SharedFileItem>();

            for (int i = 0; i < sharedFiles.Count; i++)
            {
                var sf = sharedFiles[i];

                // For example, with sorted URLs [A, A, B], i=0 adds A1 as a down-level item and
                // the next URL matches. At i=1, A2 is added, the next is B, so a clone of A2
                // becomes the group item with both ShareIds. At i=2, B1 is followed by its own
                // group. The output is A1, A2, groupA, B1, groupB.
                groupItems.Add(sf); //添加所有的相同文件的选项卡

                // The clone is taken before IsDownLevelItem is set, so the group item keeps the
                // item's original value of that flag.
                var groupItem = (SharedFileItem)sf.Clone(); //group item for display

                sf.IsDownLevelItem = true;
                allItems.Add(sf);

                // The last item is compared with its own URL plus a suffix, which never equals
                // that URL, so the final run always gets a group item.
                var nextFileUrl = i < sharedFiles.Count - 1 ? sharedFiles[i + 1].File.FileUrl : sf.File.FileUrl + "Rnd";
                if (!sf.File.FileUrl.Equals(nextFileUrl))
                {
                    groupItem.IsGroupItem = true;
                    // The ShareIds of the group are joined with semicolons, for example "id1;id2".
                    groupItem.ShareId = string.Join(";", groupItems.ConvertAll(gi => gi.ShareId)); // save all group ShareIds in groupItem's field
                    groupItem.GroupItems = groupItems;
                    // A new list is started so the next group does not add to the list already
                    // stored in GroupItems.
                    groupItems = new List<SharedFileItem>();

                    allItems.Add(groupItem);
                }
            }

            return allItems;
        }

        #endregion

        #region

        private void LoginFeaturesChangedMessageHandler(LoginFeaturesChangedMessage message)
        {
            // Only the copy-from-shared flag is taken from the login features.
            IsSupportCopyFromShared = message.LoginFeatures.IsSupportCopyFromShared;
        }

        #endregion

        #region

        private async Task<List<SharedFileItem>> LoadFilesAsync2()
        {
            // The result stays null when there is no loader, when offline, or when there is no
            // parent item.
            List<SharedFileItem> res = null;

            if (Loader != null && IsOnline)
            {

                if (ParentItem != null)
                {
                    // The path object is changed in place before loading. It uses
                    // DownloadPathWithTitle when the API is V13 and PathWithTitle otherwise.
                    path.Path = ParentItem != null ? _apiVersionProvider.IsV13 ? ParentItem.DownloadPathWithTitle : ParentItem.PathWithTitle : "";
                    res = await Loader.LoadFilesForPath(path);
                }
                else
                {
                    // At the root there is no parent item, so the parent view model refreshes its
                    // current folder on the UI dispatcher, and the method returns null.
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        parentViewModel.RefreshCurrentFolder();//进到打开的是根目录
                    });

                }
            }

            return res;
        }

        #endregion

        #region

        /// <summary>
        /// The as cast yields null if the resource is missing or is not an IconInfo.
        /// </summary>
        private static IconInfo GetParentItemIcon() => Application.Current.Resources["SharedFilesParentItemIcon"] as IconInfo;

        private FilesViewMode GetFilesViewMode() => ViewMode;

        private void SetFilesViewMode(FilesViewMode value) => ViewMode = value;

        private SharedFilesSortMode GetFilesSortMode() => SortMode;

        private void SetFilesSortMode(SharedFilesSortMode value) => SortMode = value;

        private IconInfo GetParentIcon() => Icon;

        private void SetParentIcon(IconInfo value) => Icon = value;

        private ObservableCollection<SharedFileItem> GetSharedFiles() => FileItems;

        private void SetSharedFiles(ObservableCollection<SharedFileItem> value) => FileItems = value;

        /// <summary>
        /// Only the active mode's getter returns the collection and the other returns null, so just
        /// one view is bound to items.
        /// </summary>
        private ObservableCollection<SharedFileItem> GetListModeFiles() => IsListMode ? SharedFiles : null;

        private ObservableCollection<SharedFileItem> GetIconsModeFiles() => IsIconsMode ? SharedFiles : null;

        /// <summary>
        /// The accessors from here to the end of the region read or write the named backing member
        /// directly, with no checks or notifications of their own.
        /// </summary>
        private IList<object> GetSelectedFiles() => SelectedItems;

        private void SetSelectedFiles(IList<object> value) => SelectedItems = value;

        private IList<object> GetSelectedItems() => ExcludedItems;

        private void SetSelectedItems(IList<object> value) => ExcludedItems = value;

        private object GetSelectedObject() => Tag;

        private void SetSelectedObject(object value) => Tag = value;

        private SharedFilesPath GetPath() => path;

        private void SetPath(SharedFilesPath value) => path = value;

        private SharedFilesLoaderTask GetFilesLoaderTask() => Loader2;

        private void SetFilesLoaderTask(SharedFilesLoaderTask value) => Loader2 = value;

        private SharedFileItem GetParentItem() => CurrentItem;

        private void SetParentItem(SharedFileItem value) => CurrentItem = value;

        private ICommand GetGotoFolderCommand() => RefreshCommand;

        private void SetGotoFolderCommand(ICommand value) => RefreshCommand = value;

        private ICommand GetDownloadSharedFilesCommand() => BackCommand;

        private void SetDownloadSharedFilesCommand(ICommand value) => BackCommand = value;

        private ICommand GetRefreshCommand() => ForwardCommand;

        private void SetRefreshCommand(ICommand value) => ForwardCommand = value;

        private ICommand GetCopyCommand() => UpCommand;

        private void SetCopyCommand(ICommand value) => UpCommand = value;

        private ICommand GetDeleteCommand() => DeleteCommand;

        private void SetDeleteCommand(ICommand value) => DeleteCommand = value;

        private ICommand GetOpenFileCommand() => RenameCommand;

        private void SetOpenFileCommand(ICommand value) => RenameCommand = value;

        private ICommand GetShareCommand() => CopyCommand2;

        private void SetShareCommand(ICommand value) => CopyCommand2 = value;

        private ICommand GetRenameCommand() => PasteCommand;

        private void SetRenameCommand(ICommand value) => PasteCommand = value;

        private ICommand GetSelectAllCommand() => FirstCommand;

        private void SetSelectAllCommand(ICommand value) => FirstCommand = value;

        private ICommand GetCopyLinkCommand() => SecondCommand;

        private void SetCopyLinkCommand(ICommand value) => SecondCommand = value;

        private ICommand GetUnshareCommand() => ThirdCommand;

        #endregion
    }
}
