using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Common;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
#pragma warning disable 169

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    /// <summary>
    /// Описывает состояние, необходимое для работы элемента управления "Папки": выбранная папка, список дочерних элементов и т.д.
    /// </summary>
    public partial class SharedFilesUCState
    {
        #region Commands

        /// <summary>
        /// Обработчик события изменения состояния группы строк
        /// </summary>
        /// <param name="obj"></param>
        private void ExpandGroupChangedExecute(object obj)
        {
            if (!(obj is RoutedEventArgs eventArgs)) return;

            // A row's expander raises the event; the grid it sits in is the one whose rows are toggled.
            if (!(GalsaRio.Common.Wpf.Utils.VisualTreeUtil.FindParent<DataGrid>(eventArgs.Source as DependencyObject) is DataGrid dataGrid)) return;

            var eventName = eventArgs.RoutedEvent.Name;

            // The group is keyed on the current item's FileUrl; with no current item or no URL
            // nothing is toggled.
            var currentParentItemUrl = (dataGrid.CurrentItem as SharedFileItem)?.File?.FileUrl;
            if (currentParentItemUrl == null) return;

            // Walks forward from the selected row and stops at the first row whose FileUrl
            // differs, so only the contiguous run sharing the current item's URL is shown or
            // hidden; rows further down with the same URL are left alone.
            for (var i = 1; dataGrid.Items.Count - 1 >= dataGrid.SelectedIndex + i; i++)
            {
                var nextItem = (SharedFileItem)dataGrid.Items[dataGrid.SelectedIndex + i];
                if (!currentParentItemUrl.Equals(nextItem.File?.FileUrl))
                    break;

                var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(dataGrid.SelectedIndex + i);
                if (row == null)
                    continue;

                row.Visibility = eventName.Equals(EXPANDED_EVENT_NAME)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Загрузить общие файлы с NAS в зависимости от режима
        /// </summary>
        public async void LoadFiles()
        {
            // The Loader-based LoadFilesAsync2 (SharedFilesUCState.ModesAndAccessors.cs) fetches the files of the
            // current path; they replace the list shown. No result (no loader, offline, or the
            // root, which the main window reloads itself) leaves the list as it is.
            var files = await LoadFilesAsync2();
            if (files != null)
            {
                SharedFiles.Clear();
                files.ForEach(SharedFiles.Add);
            }

            path.IsLoaded = true;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Параметр "Выбранный файл".
        /// Состояние "выбран один файл" включает в себя вложенные параметры:
        /// активация функций "Предпросмотр", "Скачивание", доступность кнопки "Создать папку" или "Редактировать папку" и т.д.
        /// </summary>
        /// <param name="selectedItem">Выбранный элемент в таблице</param>
        protected virtual void FileDoubleClickExecute(SharedFileItem selectedItem)
        {
            try
            {
                #region Общие папки/файлы на вкладке "Я получил(-а)"

                if (selectedItem == null) return;

                // UploadRequests items, and folders in SharedOut, are opened in the main folder
                // tree instead of being loaded in this list.
                if (Mode == SharedFilesMode.UploadRequests ||
                    selectedItem.File is FolderItem && Mode == SharedFilesMode.SharedOut)
                {
                    RootItem root = null;
                    // Finds the first primary or shared root whose storage URL or drive id starts
                    // the link, or whose FileUrl equals the link, ignoring case.
                    foreach (RootItem p in parentViewModel.FoldersTree)
                    {
                        if (p.Type == RootItemType.Storage || p.Type == RootItemType.SharedStorage)
                        {
                            if (p.StorageInfo != null &&
                                (selectedItem.Link.StartsWith(p.StorageInfo.Url,
                                    StringComparison.InvariantCultureIgnoreCase) ||
                                selectedItem.Link.StartsWith(p.StorageInfo.DriveId.ToString(),
                                    StringComparison.InvariantCultureIgnoreCase) ||
                                selectedItem.Link.Equals(p.FileUrl, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                root = p;
                                break;
                            }
                        }
                    }

                    // If no root matches, nothing is opened.
                    if (root == null) return;

                    var url = selectedItem.Link;
                    if (selectedItem.Link.StartsWith(root.StorageInfo.DriveId.ToString(),
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Strips the drive-id prefix plus two more characters; for example a
                        // 36-character id leaves the link from index 38 onward.
                        url = url.Substring(root.StorageInfo.DriveId.ToString().Length + 2);
                    }

                    var item = selectedItem.File;
                    // A link that resolves to the root itself navigates to the root item; any
                    // other link rewrites the FileUrl of the shown item in place.
                    if (url.Equals(root.FileUrl, StringComparison.InvariantCultureIgnoreCase))
                    {
                        item = root;
                    }
                    else
                    {
                        item.FileUrl = url;
                    }

                    parentViewModel?.NavigateToItem(item, root, null);
                    return;
                }
                
                #endregion

                if (selectedItem.File is FolderItem)
                {
                    SelectedFolderChangedExecute(selectedItem);
                }
                else if (!selectedItem.IsUpLevelItem)
                {
                    // In SharedIn a double click previews view-only items and opens the rest; in
                    // SharedOut it opens non-folder items by URL and size.
                    if (Mode == SharedFilesMode.SharedIn)
                    {
                        if (selectedItem.IsViewOnly)
                        {
                            PreviewSharedFileCommand.Execute(new[] { selectedItem }.ToList<object>());
                        }
                        else
                        {
                            OpenSharedFileCommand.Execute(new[] { selectedItem }.ToList<object>());
                        }
                    }
                    else if (Mode == SharedFilesMode.SharedOut && !selectedItem.IsFolder)
                    {
                        parentViewModel?.OpenFileByUrl(selectedItem.File.FileUrl,
                            selectedItem.File.Size);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Параметр "Выбранная папка".
        /// Состояние "выбрана папка" включает в себя вложенные параметры:
        /// параметр "Загрузка дочерних элементов", редактирование UI карточки папки и вкладок и т.д.
        /// </summary>
        /// <param name="oSelectedItem">Выбранный элемент в дереве папок</param>
        protected virtual void SelectedFolderChangedExecute(object oSelectedItem)
        {
            try
            {
                #region Выбор перехода на элементы

                // перейти в папку
                if (oSelectedItem is SharedFileItem selectItem && selectItem.File is FolderItem)
                {
                    // Managed folders are opened at their location in the tree or search results
                    // and not inside this list.
                    if (Mode == SharedFilesMode.ManagedFolders)
                    {
                        parentViewModel?.OpenFileLocationCommand.Execute(selectItem); // Go to node (in tree or search results pane)
                        return;
                    }

                    // Going down appends the folder title to the path with "/" as separator; the
                    // separator is omitted only when the path is empty.
                    if (!selectItem.IsUpLevelItem)
                    {
                        // сделать файл активным
                        ParentItem = selectItem;

                        // установить отображаемый путь
                        path.Path += (string.IsNullOrEmpty(path.Path) ? "" : "/") + selectItem.File.Title;
                        path.ShareId = selectItem.ShareId;
                        path.IsLoaded = false;

                        LoadFiles();
                    }
                    else
                    {
                        // перейти на уровень выше
                        if (selectItem.IsUpLevelItem)
                        {
                            // сделать файл активным
                            ParentItem = ParentItem.Parent;

                            // установить отображаемый путь
                            var lastIndexOf = path.Path != null ? path.Path.LastIndexOf('/') : -1;
                            // Going up trims the last "/" segment; at the top level the path
                            // becomes null and the share id is kept only when IsV13 is set and a
                            // parent still exists.
                            if (lastIndexOf != -1)
                            {
                                path.Path = path.Path.Substring(0, lastIndexOf);
                                path.ShareId = path.ShareId;
                            }
                            else
                            {
                                path.Path = null;
                                path.ShareId = _apiVersionProvider.IsV13 && ParentItem != null
                                    ? path.ShareId : null;
                            }

                            path.IsLoaded = false;
                            // After going up the share-to-sender filter is always switched back
                            // on.
                            path.IsFilterOutShareToSender = true;

                            LoadFiles();
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Выделение элементов SharedFiles, если есть, иначе обновление этой же коллекции 
        /// </summary>
        /// <param name="selectItems"></param>
        private void SelectSharedItems(List<SharedFileItem> selectItems)
        {
            if (selectItems != null && selectItems.Count > 0)
            {
                var selectedItems = new List<object>();
                foreach (var selItem in selectItems)
                {
                    // Matching is by title, ignoring case; SingleOrDefault throws when two loaded
                    // items share a title.
                    var si = SharedFiles.SingleOrDefault(f =>
                        f.FileTitle.Equals(selItem.FileTitle, StringComparison.InvariantCultureIgnoreCase));

                    if (si != null)
                        selectedItems.Add(si);
                }

                // ItemsToSelect is replaced only when the saved list is non-empty.
                ItemsToSelect = selectedItems;
            }
        }

        /// <summary>
        /// Параметр "Выбранный файл".
        /// Состояние "выбран один файл" включает в себя вложенные параметры:
        /// активация функций "Предпросмотр", "Скачивание", доступность кнопки "Создать папку" или "Редактировать папку" и т.д.
        /// </summary>
        /// <param name="oSelectedItem">Выбранный элемент в таблице</param>
        protected virtual void SelectedFileChanged(object oSelectedItem)
        {
            try
            {
                SelectedFile = oSelectedItem as SharedFileItem;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Параметр "Выбранные файлы".
        /// Состояние "выбрано несколько файлов" включает в себя вложенные параметры:
        /// запрет открытия свойств файлов - кнопка "Свойства" на главной и по ПКМ - и т.д.
        /// </summary>
        /// <param name="oSelectedItems">Выбранные элементы в таблице</param>
        protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
        {
            try
            {
                // The flag stays raised for the whole update and is cleared in finally, even on
                // the early return or when an exception is thrown.
                isSelectedFilesChangedProcessing = true;

                if (!(oSelectedItems is IList<object> sItems)) return;

                SelectedFiles = sItems;

                // The up-level row never counts as a selected file, so selecting only that row
                // leaves IsAnyFileSelected false.
                var selFiles = from s in sItems.Cast<SharedFileItem>() where !s.IsUpLevelItem select s;
                var single = selFiles.Count() > 0 ? selFiles.ElementAt(0) : null;

                // доступность сведений о папке
                IsAnyFileSelected = selFiles.Count() > 0;
                IsSingleFileSelected = selFiles.Count() == 1 && single != null;

                // определение активности кнопки "Редактирование" - редактирование параметров папки
                IsCanEditShare =
                    (Mode == SharedFilesMode.SharedOut || Mode == SharedFilesMode.ManagedFolders || Mode == SharedFilesMode.ShareApprovalPending) &&
                    ParentItem == null && IsSingleFileSelected;

                // определение активности кнопки "Редактирование" - редактирование параметров запроса
                IsCanEditFileRequest = Mode == SharedFilesMode.UploadRequests && ParentItem == null &&
                                       IsSingleFileSelected && !single.IsPurging;

                // определение доступности просмотра документа по его мимитипу 
                IsCanView = IsSingleFileSelected && DorviVio.Windows.Common.EsShare2.ViewSupportStatus.Supported == single.ViewSupportStatus;

                // определение доступности скачивания
                IsCanDownloadSharedFiles = IsAnyFileSelected && selFiles.Where(s => s.IsViewOnly).Count() == 0;
                // Three states: true when everything is selected, null for a partial selection,
                // false when nothing is selected.
                IsAllFilesAndFoldersSelected = IsAnyFileSelected && sItems.Count == SharedFiles.Count ? true :
                                               sItems.Count != 0 ? null as bool? : false;

                #region Выбор информации для статус бара

                parentViewModel.StatusInfo.SelectedCount = sItems.Count;
                // A size is shown only when every selected entry is a file; any folder or up-level
                // row sets the size to zero.
                if (selFiles.Where(sf => sf.File is FileItem).Count() == sItems.Count)
                {
                    parentViewModel.StatusInfo.SelectedSize = selFiles.Sum(sf => sf.File.Size);
                }
                else
                {
                    parentViewModel.StatusInfo.SelectedSize = 0;
                }

                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                isSelectedFilesChangedProcessing = false;
            }
        }

        #endregion
    }
}
