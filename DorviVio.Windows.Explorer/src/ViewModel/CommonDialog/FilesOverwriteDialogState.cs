/*
 * Before a copy or move, this view model lists the source items whose titles already exist in the
 * destination folder and lets the user pick which of them to overwrite or merge. The constructor
 * splits the incoming items. Items with no title clash go straight into ItemsToProcess. Each
 * clashing item becomes a FileOverwriteInfo row, paired with the destination file or folder of the
 * same title. The checkbox and expander commands then edit those rows, and expanding a folder row
 * reloads both folders and adds rows for clashing subfolders. The button command finishes by
 * setting Result, adjusting ItemsToProcess and raising CloseTrigger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf.Commands;
using GalsaRio.Common.Wpf.Utils;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.CommonDialog
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FilesOverwriteDialogState : ICancelableViewModel
    {
        #region Private Member

        /// <summary>
        /// Used only when a folder row is expanded, to reload the source and destination folder
        /// listings.
        /// </summary>
        private LoadContentHelper _loadContentHelper;
        /// <summary>
        /// list of files for processing 
        /// </summary>
        public List<StorageItem> ItemsToProcess = new List<StorageItem>();

        /// <summary>
        /// Each property reads the application resources on every access. A missing key gives null
        /// because of the as cast, and the button handler compares button text against these
        /// values.
        /// </summary>
        private static String sStringCancel => Application.Current.Resources["StringCancel"] as string;
        private static String sStringYes => Application.Current.Resources["StringYes"] as string;
        private static String sStringNo => Application.Current.Resources["StringNo"] as string;
        private static String sStringOverwrite => Application.Current.Resources["StringOverwrite"] as string;
        private static String sStringMerge => Application.Current.Resources["StringMerge"] as string;
        private static String sStringDescriptionCopyMove => Application.Current.Resources["StringDescriptionCopyMove"] as string;
        private static String sStringOverwriteFilesWarning => Application.Current.Resources["StringOverwriteFilesWarning"] as string;
        private static String sStringNoConflict => Application.Current.Resources["StringNoConflict"] as string;

        #endregion
        /// <summary>
        /// Each access converts the system icon again and returns a new ImageSource.
        /// </summary>
        public static ImageSource INFO_IMG => BitmapUtil.ImageSourceFromBitmap(System.Drawing.SystemIcons.Information.ToBitmap());
        public static ImageSource WARNING_IMG => BitmapUtil.ImageSourceFromBitmap(System.Drawing.SystemIcons.Warning.ToBitmap());
        public static ImageSource ERROR_IMG => BitmapUtil.ImageSourceFromBitmap(System.Drawing.SystemIcons.Error.ToBitmap());
        public static ImageSource ERROR_QUESTION => BitmapUtil.ImageSourceFromBitmap(System.Drawing.SystemIcons.Question.ToBitmap());
        #region Public Member       

        public bool CloseTrigger { get; set; }
        public IView View { get; private set; }
        public String Title { get; set; }
        public String Message { get; set; }
        public bool IsOkVisible { get; private set; }
        public bool IsCancelVisible { get; private set; }
        public bool IsYesVisible { get; private set; }
        public bool IsNoVisible { get; private set; }
        public ImageSource Image { get; private set; } = INFO_IMG;
        /// <summary>
        /// List of the files and folders which already exists in the destination folder
        /// </summary>
        public ObservableCollection<FileOverwriteInfo> FilesOverwrite { get; private set; } = new ObservableCollection<FileOverwriteInfo>();
        public String FromFolderName { get; private set; }
        public String ToFolderName { get; private set; }
        public bool HasFolderForCopy { get; private set; }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string StringOverwriteWerge => HasFolderForCopy ? sStringMerge : sStringOverwrite;
        public bool IsLoading { get; set; }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool? IsAllSelected
        {
            // Three-state value for a select-all box: false when no row is checked (including an
            // empty list), true when all are, and null otherwise. For example, 1 of 3 rows checked
            // gives null.
            get
            {
                var selected = FilesOverwrite.Count(f => f.IsOverwrite);
                if (selected == 0) return false;
                return selected == FilesOverwrite.Count ? true : (bool?)null;
            }
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsAllItemsSame => FilesOverwrite?.Any(f => !f.IsSame) == false;

        public MessageBoxResult Result { get; private set; }

        public MessageBoxResult DefaultResult { get; set; }
        public ICommand ButtonCommand { get; private set; }
        public ICommand ItemSelectedCommand { get; private set; }

        public ICommand ShowHideSubfoldersCommand { get; private set; }
        /// <summary>
        /// The handler reads the CheckBox from the routed event. A checkbox bound to a row sets
        /// that row, and for a folder it also sets rows whose source URL matches one of its direct
        /// subfolders. Any other checkbox sets every row.
        /// </summary>
        private void ItemSelectedCommandExecute(object parameter)
        {
            if ((parameter as RoutedEventArgs)?.OriginalSource is CheckBox checkBox)
            {
                // An indeterminate checkbox (IsChecked null) counts as unchecked.
                var overwrite = checkBox.IsChecked == true;
                if (checkBox.DataContext is FileOverwriteInfo itemOverwrite)
                {
                    itemOverwrite.IsOverwrite = overwrite;
                    if (itemOverwrite.FromItem is FolderItem folder && folder.Folders.Count > 0)
                    {
                        foreach (var folderItem in folder.Folders)
                        {
                            foreach (var fileOverviewInfo in FilesOverwrite)
                            {
                                if (fileOverviewInfo.FromItem.FileUrl.Equals(folderItem.FileUrl))
                                {
                                    fileOverviewInfo.IsOverwrite = overwrite;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in FilesOverwrite)
                    {
                        item.IsOverwrite = overwrite;
                    }                    
                }
                // IsAllSelected is excluded from automatic notification, so its change must be
                // signalled by hand after the rows change.
                NotifyPropertyChangedServices.SignalPropertyChanged(this, "IsAllSelected");
            }
        }

        /// <summary>
        /// Expanding a folder row adds rows for clashing subfolders. Collapsing any expander
        /// removes every subfolder row in the list, not just those of that folder.
        /// </summary>
        private async void ShowHideSubfoldersCommandExecute(object parameter)
        {
            if ((parameter as RoutedEventArgs)?.OriginalSource is Expander expanderSender)
            {
                if (expanderSender.IsExpanded)
                {
                    var itemOverwrite = expanderSender.DataContext as FileOverwriteInfo;
                    if (itemOverwrite?.FromItem is FolderItem folder)
                    {
                        try
                        {
                            // The finally block resets IsLoading even if a load throws.
                            IsLoading = true;
                            // IsLoadFromBackend makes sure folder.Folders reflects the disk now, not an
                            // earlier cached listing, before the clashes are matched.
                            await _loadContentHelper.LoadFolderContent(folder, null, default, IsLoadFromBackend: true, IsCurrent: false);
                            if (folder.Folders.Count > 0 && itemOverwrite.ToItem is FolderItem)
                            {
                                var destFolder = itemOverwrite.ToItem as FolderItem;
                                await _loadContentHelper.LoadFolderContent(destFolder, null, default, IsLoadFromBackend: true, IsCurrent: false);
                                foreach (var srcSubf in folder.Folders)
                                {
                                    // A match needs an exact title; a source subfolder with no
                                    // counterpart in the destination does not clash and gets no
                                    // row.
                                    var destSubf = destFolder.Folders.FirstOrDefault(f => f.Title.Equals(srcSubf.Title));
                                    if (destSubf != null)
                                    {
                                        // IsSubfolder marks the row so a later collapse can find
                                        // and remove it. The new rows are appended to the end of
                                        // the list.
                                        FilesOverwrite.Add(new FileOverwriteInfo { FromItem = srcSubf, ToItem = destSubf, IsSubfolder = true });
                                    }
                                }
                            }
                            else
                            {
                                // With no subfolders, or no destination folder, there is nothing to
                                // expand, so the expander is hidden and the row shows the
                                // no-conflict text instead.
                                expanderSender.Visibility = Visibility.Collapsed;
                                itemOverwrite.StringNoConflict = sStringNoConflict;
                            }
                        }
                        finally
                        {
                            IsLoading = false;
                        }
                    }
                }
                else
                {
                    // The ToList snapshot allows removal, since changing the collection while
                    // enumerating it would throw.
                    foreach (var subfolder in FilesOverwrite.Where(f => f.IsSubfolder).ToList())
                    {
                        FilesOverwrite.Remove(subfolder);
                    }

                }
            }
        }

        /// <summary>
        /// Cancel is recognised by the button's Content, while Yes and No are recognised by its
        /// Name; both are compared with the localized strings. Any other button, or a parameter
        /// that is not a Button, leaves Result unchanged but still closes.
        /// </summary>
        private void ButtonCommandHandler(object parameter)
        {
            if (parameter is Button button)
            {
                if (button.Content.Equals(sStringCancel))
                {
                    ItemsToProcess = null;
                    Result = MessageBoxResult.Cancel;
                }
                else if (button.Name.Equals(sStringYes))
                {
                    // Only checked rows are added; unchecked clashing items are left out of
                    // processing.
                    ItemsToProcess.AddRange(FilesOverwrite.Where(f => f.IsOverwrite).Select(s => s.FromItem));
                    
                    Result = MessageBoxResult.Yes;
                }
                else if (button.Name.Equals(sStringNo))
                {
                    // ItemsToProcess keeps only the non-clashing items from the constructor.
                    Result = MessageBoxResult.No;
                }
            }

            // This is set on every path, including when no button matched.
            CloseTrigger = true;
        }

        #endregion

        /// <summary>
        /// The destination's Folders and Files must already be loaded, since clashes are resolved
        /// against them here without a reload.
        /// </summary>
        public FilesOverwriteDialogState(LoadContentHelper loadContentHelper, IView view, FolderItem destFolder, IEnumerable<StorageItem> storageItems, IEnumerable<StorageItem> existItems)
        {
            _loadContentHelper = loadContentHelper;
            this.View = view;
            this.Title = sStringDescriptionCopyMove;
            this.ButtonCommand = new DelegateCommand(ButtonCommandHandler);
            this.ItemSelectedCommand = new DelegateCommand(ItemSelectedCommandExecute);
            this.ShowHideSubfoldersCommand = new DelegateCommand(ShowHideSubfoldersCommandExecute);

            // Title equality decides a clash. For example, sources A, B, C with existing B put A
            // and C in ItemsToProcess and give B a row.
            var itemsForWerge = storageItems.Where(s => !existItems.Any(e => e.Title.Equals(s.Title)));
            if (itemsForWerge != null)
                ItemsToProcess.AddRange(itemsForWerge);

            StorageItem destItem = null;
            // destItem is found by title among the destination's folders or files, depending on
            // the item's kind. If nothing matches it is null, and the row is still added.
            foreach (var srcItem in existItems)
            {
                if (srcItem.IsFolder)
                {
                    // One folder among the clashing items is enough to switch the button label to
                    // merge.
                    HasFolderForCopy = true;
                    destItem = destFolder.Folders.FirstOrDefault(f => f.Title.Equals(srcItem.Title));
                }
                else
                {
                    destItem = destFolder.Files.FirstOrDefault(f => f.Title.Equals(srcItem.Title));
                }

                FilesOverwrite.Add(new FileOverwriteInfo() { FromItem = srcItem, ToItem = destItem });
            }

            // The warning text is formatted with the number of clashing rows.
            Message = string.Format(sStringOverwriteFilesWarning, FilesOverwrite.Count);
            // ElementAt(0) throws on an empty sequence, so storageItems must contain at least one
            // item; the null checks only cover a null item or parent.
            FromFolderName = storageItems.ElementAt(0)?.Parent?.Title;
            ToFolderName = destFolder.Title;
            // Yes is the default answer.
            DefaultResult = MessageBoxResult.Yes;
        }

        /// <summary>
        /// The dialog can always be cancelled.
        /// </summary>
        public bool IsCanCancel() => true;
    }
}
