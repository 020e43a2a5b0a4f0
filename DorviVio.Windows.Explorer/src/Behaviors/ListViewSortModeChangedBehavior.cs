/*
 * Turns a sort-mode value set on a ListView into a custom sort on its default collection view.
 * Three attached properties, for files, shared files and recycle-bin items, share one change
 * callback. The callback maps the mode's type to a member path on the matching item class and
 * builds a DataGridTextColumn carrying that path, the direction and, for name sorting, a custom
 * sorter. It asks DataGridCustomSortingBehavior for a comparer from that column and assigns the
 * result to the view's CustomSort, which re-sorts the items.
 */
using DorviVio.Windows.Explorer.Comparers;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalsaRio.Common.Wpf.Behaviors;
using GalsaRio.Log;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Behaviors
{
    using RecycleBinSortMode = ViewModel.RecycleBin.RecycleBinSortMode;
    using RecycleBinSortModeType = ViewModel.RecycleBin.RecycleBinSortModeType;


    public static class ListViewSortModeChangedBehavior
    {

        #region Files

        /// <summary>
        /// Each default is a single instance created once at registration and shared by every
        /// element that has not set its own value.
        /// </summary>
        public static readonly DependencyProperty FilesSortModeProperty =
            DependencyProperty.RegisterAttached(nameof(FilesSortMode), typeof(FilesSortMode), typeof(ListViewSortModeChangedBehavior), new PropertyMetadata(new FilesSortMode(), OnFilesSortModeChanged));

        public static FilesSortMode GetFilesSortMode(DependencyObject dataGrid)
        {
            return (FilesSortMode)dataGrid.GetValue(FilesSortModeProperty);
        }
        public static void SetFilesSortMode(DependencyObject dataGrid, FilesSortMode value)
        {
            dataGrid.SetValue(FilesSortModeProperty, value);
        }
        #endregion
        #region Shared Files
        public static readonly DependencyProperty SharedFilesSortModeProperty =
         DependencyProperty.RegisterAttached(nameof(SharedFilesSortMode), typeof(SharedFilesSortMode), typeof(ListViewSortModeChangedBehavior), new PropertyMetadata(new SharedFilesSortMode(), OnFilesSortModeChanged));

        public static SharedFilesSortMode GetSharedFilesSortMode(DependencyObject dataGrid)
        {
            return (SharedFilesSortMode)dataGrid.GetValue(SharedFilesSortModeProperty);
        }
        public static void SetSharedFilesSortMode(DependencyObject dataGrid, SharedFilesSortMode value)
        {
            dataGrid.SetValue(SharedFilesSortModeProperty, value);
        }
        #endregion
        #region RecycleBinSortMode
        public static readonly DependencyProperty RecycleBinSortModeProperty =
         DependencyProperty.RegisterAttached(nameof(RecycleBinSortMode), typeof(RecycleBinSortMode), typeof(ListViewSortModeChangedBehavior), new PropertyMetadata(new RecycleBinSortMode(), OnFilesSortModeChanged));

        public static RecycleBinSortMode GetRecycleBinSortMode(DependencyObject dataGrid)
        {
            return (RecycleBinSortMode)dataGrid.GetValue(RecycleBinSortModeProperty);
        }
        public static void SetRecycleBinSortMode(DependencyObject dataGrid, RecycleBinSortMode value)
        {
            dataGrid.SetValue(RecycleBinSortModeProperty, value);
        }

        #endregion

        /// <summary>
        /// Used for all three properties; the concrete type of e.NewValue decides which mapping
        /// applies. Elements other than ListView are ignored, even though the accessors accept any
        /// DependencyObject.
        /// </summary>
        private static void OnFilesSortModeChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            if (dep is ListView dataGrid)
            {
                // Each branch below replaces this with the mode's own SortDirection.
                ListSortDirection? sortDirection = ListSortDirection.Ascending;

                // Stays null when the mode's type matches no branch. The comparer is then null,
                // and assigning it clears any custom sort on the view.
                DataGridColumn column = null;
                if (e.NewValue is FilesSortMode filesSortMode)
                {
                    sortDirection = filesSortMode.SortDirection;
                    if (filesSortMode.Type == FilesSortModeType.ByName)
                    {
                        // Name sorting is the only file case that attaches an explicit sorter; the
                        // other types give the column only a member path.
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.FileItem.Title) };
                        column.SetValue(DataGridCustomSortingBehavior.CustomSorterProperty, new FilesColumnComparer());
                    }
                    else if (filesSortMode.Type == FilesSortModeType.ByModified)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.FileItem.Modified) };
                    else if (filesSortMode.Type == FilesSortModeType.BySize)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.FileItem.Size) };
                    else if (filesSortMode.Type == FilesSortModeType.ByType)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.FileItem.FileType) };
                    else if (filesSortMode.Type == FilesSortModeType.ByTags)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.FileItem.Tags) };

                }
                else if (e.NewValue is SharedFilesSortMode sharedFilesSortMode)
                {
                    // Modified and size for shared files use nested paths through the item's File
                    // property, such as File.Modified; user sorting uses UserFullName.
                    sortDirection = sharedFilesSortMode.SortDirection;
                    if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByName)
                    {
                        // As with files, only the by-name case attaches its own sorter.
                        column = new DataGridTextColumn() { SortMemberPath = nameof(ViewModel.SharedFiles.SharedFileItem.FileTitle) };
                        column.SetValue(DataGridCustomSortingBehavior.CustomSorterProperty, new SharedFilesColumnComparer());
                    }
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByExpiry)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(ViewModel.SharedFiles.SharedFileItem.ExpireAt) };
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByModified)
                        column = new DataGridTextColumn() { SortMemberPath = $"{nameof(ViewModel.SharedFiles.SharedFileItem.File)}.{nameof(DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem.Modified)}" };
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.BySize)
                        column = new DataGridTextColumn() { SortMemberPath = $"{nameof(ViewModel.SharedFiles.SharedFileItem.File)}.{nameof(DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem.Size)}" };
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByUser)
                        column = new DataGridTextColumn() { SortMemberPath = $"{nameof(ViewModel.SharedFiles.SharedFileItem.UserFullName)}" };
                }
                else if (e.NewValue is RecycleBinSortMode recycleBinSortMode)
                {
                    // Recycle-bin modes attach no custom sorter for any type, name included.
                    sortDirection = recycleBinSortMode.SortDirection;
                    if (recycleBinSortMode.Type == RecycleBinSortModeType.ByName)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.RecycleBinItem.Title) };
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.ByDeletedBy)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.RecycleBinItem.OwnerFullname) };
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.ByDeletedOn)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.RecycleBinItem.DeleteTime) };
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.ByType)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.RecycleBinItem.FileType) };
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.BySize)
                        column = new DataGridTextColumn() { SortMemberPath = nameof(DorviVio.Windows.FileActivity.ViewModel.Main.RecycleBinItem.Size) };

                }

                // The column is never added to a grid; it only carries the path, direction and
                // sorter into GetColumnComparer.
                IComparer c = null;
                if (column != null)
                {
                    c = DataGridCustomSortingBehavior.GetColumnComparer(column);
                    column.SortDirection = sortDirection;
                }
                // Only a ListCollectionView supports CustomSort; with no ItemsSource or another
                // view type the comparer is not applied. It is set on the view of the ItemsSource
                // current at this moment.
                if (CollectionViewSource.GetDefaultView(dataGrid.ItemsSource) is ListCollectionView view)
                {
                    view.CustomSort = c;
                }
            }
        }
    }
}
