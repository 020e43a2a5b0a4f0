/*
 * Keeps a DataGrid's sorting in step with a sort-mode value bound from the view model: four
 * attached properties, one for each list kind (files, shared files, recycle bin, file versions),
 * all share one change callback. The callback finds the column whose SortMemberPath matches the
 * mode's type, shows the direction on that column's header alone, and installs that column's
 * comparer from DataGridCustomSortingBehavior as the CustomSort of the grid's ListCollectionView.
 * The column's SortMemberPath strings must match the columns declared for each grid, or no column
 * is found and the custom sort is cleared.
 */
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using GalsaRio.Common.Wpf.Behaviors;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Behaviors
{
    /// <summary>
    /// Static holder for the attached properties; XAML sets them on a DataGrid and binds them to
    /// the view model's current sort mode.
    /// </summary>
    public static class DataGridSortModeChangedBehavior
    {
        /// <summary>
        /// WPF runs OnFilesSortModeChanged only when the new value is not equal to the old one, so
        /// setting an equal mode again does not re-sort the view.
        /// </summary>
        public static readonly DependencyProperty FilesSortModeProperty =
            DependencyProperty.RegisterAttached("FilesSortMode",
                typeof(FilesSortMode),
                typeof(DataGridSortModeChangedBehavior),
                new PropertyMetadata(new FilesSortMode(), OnFilesSortModeChanged));

        public static readonly DependencyProperty SharedFilesSortModeProperty =
            DependencyProperty.RegisterAttached("SharedFilesSortMode",
                typeof(SharedFilesSortMode),
                typeof(DataGridSortModeChangedBehavior),
                new PropertyMetadata(new SharedFilesSortMode(), OnFilesSortModeChanged));

        public static readonly DependencyProperty RecycleBinSortModeProperty =
            DependencyProperty.RegisterAttached("RecycleBinSortMode",
                typeof(RecycleBinSortMode),
                typeof(DataGridSortModeChangedBehavior),
                new PropertyMetadata(new RecycleBinSortMode(), OnFilesSortModeChanged));

        public static readonly DependencyProperty VersionsSortModeProperty =
            DependencyProperty.RegisterAttached("VersionsSortMode",
                typeof(FileVersionsSortMode),
                typeof(DataGridSortModeChangedBehavior),
                new PropertyMetadata(new FileVersionsSortMode(), OnFilesSortModeChanged));

        /// <summary>
        /// Accessors follow the Get/Set naming that XAML needs to resolve the attached property;
        /// they only wrap GetValue and SetValue.
        /// </summary>
        public static FilesSortMode GetFilesSortMode(DependencyObject dataGrid)
        {
            return (FilesSortMode)dataGrid.GetValue(FilesSortModeProperty);
        }
        public static void SetFilesSortMode(DependencyObject dataGrid, FilesSortMode value)
        {
            dataGrid.SetValue(FilesSortModeProperty, value);
        }

        public static SharedFilesSortMode GetSharedFilesSortMode(DependencyObject dataGrid)
        {
            return (SharedFilesSortMode)dataGrid.GetValue(SharedFilesSortModeProperty);
        }
        public static void SetSharedFilesSortMode(DependencyObject dataGrid, SharedFilesSortMode value)
        {
            dataGrid.SetValue(SharedFilesSortModeProperty, value);
        }

        public static RecycleBinSortMode GetRecycleBinSortMode(DependencyObject dataGrid)
        {
            return (RecycleBinSortMode)dataGrid.GetValue(RecycleBinSortModeProperty);
        }
        public static void SetRecycleBinSortMode(DependencyObject dataGrid, RecycleBinSortMode value)
        {
            dataGrid.SetValue(RecycleBinSortModeProperty, value);
        }

        public static FileVersionsSortMode GetVersionsSortMode(DependencyObject dataGrid)
        {
            return (FileVersionsSortMode)dataGrid.GetValue(VersionsSortModeProperty);
        }
        public static void SetVersionsSortMode(DependencyObject dataGrid, FileVersionsSortMode value)
        {
            dataGrid.SetValue(VersionsSortModeProperty, value);
        }

        /// <summary>
        /// Picks one column for the new mode's runtime type, then updates header glyphs and the
        /// view's comparer; elements that are not a DataGrid are ignored.
        /// </summary>
        private static void OnFilesSortModeChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            if (dep is DataGrid dg)
            {
                // Stays Ascending only when NewValue matches none of the four mode types, such as
                // null; in that case no column is found and the view's CustomSort is set to null.
                ListSortDirection? direction = ListSortDirection.Ascending;
                DataGridColumn column = null;
                System.Collections.IComparer comparer;

                // The branches test the runtime type of the new value, so a grid that uses only
                // one of the four properties falls into that property's branch.
                if (e.NewValue is FilesSortMode filesSortMode)
                {
                    direction = filesSortMode.SortDirection;

                    if (filesSortMode.Type == FilesSortModeType.ByName)
                    {
                        // SingleOrDefault throws InvalidOperationException if two columns share
                        // the same SortMemberPath, and returns null when none has it.
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Title");
                    }
                    else if (filesSortMode.Type == FilesSortModeType.ByModified)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Modified");
                    }
                    else if (filesSortMode.Type == FilesSortModeType.ByType)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "FileType");
                    }
                    else if (filesSortMode.Type == FilesSortModeType.BySize)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Size");
                    }
                    else if (filesSortMode.Type == FilesSortModeType.ByTags)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Tags");
                    }
                }
                else if (e.NewValue is SharedFilesSortMode sharedFilesSortMode)
                {
                    direction = sharedFilesSortMode.SortDirection;

                    if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByName)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "FileTitle");
                    }
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByExpiry)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "ExpireAt");
                    }
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByModified)
                    {
                        // Shared-file rows sort on nested paths of their file, so these columns
                        // must declare the full dotted path as their SortMemberPath.
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "File.Modified");
                    }
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.BySize)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "File.Size");
                    }
                    else if (sharedFilesSortMode.Type == SharedFilesSortModeType.ByUser)
                    {
                        // Unlike the other lookups, FirstOrDefault takes the first matching column
                        // and does not throw if several columns sort by this path.
                        column = dg.Columns.FirstOrDefault(c => c.SortMemberPath == "UserFullName");
                    }
                }
                else if (e.NewValue is RecycleBinSortMode recycleBinSortMode)
                {
                    direction = recycleBinSortMode.SortDirection;

                    if (recycleBinSortMode.Type == RecycleBinSortModeType.ByName)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "FileName");
                    }
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.ByDeletedBy)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "OwnerFullname");
                    }
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.ByDeletedOn)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "DeleteTime");
                    }
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.ByType)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "FileType");
                    }
                    else if (recycleBinSortMode.Type == RecycleBinSortModeType.BySize)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Size");
                    }
                }
                else if (e.NewValue is FileVersionsSortMode fileVersionsSortMode)
                {
                    direction = fileVersionsSortMode.SortDirection;

                    if (fileVersionsSortMode.Type == FileVersionsSortModeType.ByVersion)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "VersionNo");
                    }
                    else if (fileVersionsSortMode.Type == FileVersionsSortModeType.ByUploaded)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Uploaded");
                    }
                    else if (fileVersionsSortMode.Type == FileVersionsSortModeType.ByModified)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Modified");
                    }
                    else if (fileVersionsSortMode.Type == FileVersionsSortModeType.ByOwner)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "ModifiedBy");
                    }
                    else if (fileVersionsSortMode.Type == FileVersionsSortModeType.BySize)
                    {
                        column = dg.Columns.SingleOrDefault(c => c.SortMemberPath == "Size");
                    }
                }

                // Stays null when no column matched, for example a Type outside the listed cases,
                // so the view's custom sort is removed and headers keep their old arrows.
                comparer = null;
                if (column != null)
                {
                    // The comparer is the one DataGridCustomSortingBehavior keeps for this column,
                    // so the sort order follows that column's own comparison.
                    comparer = DataGridCustomSortingBehavior.GetColumnComparer(column);
                    // Only the chosen column shows the arrow; every other column's SortDirection
                    // is cleared, so two columns never appear sorted at once.
                    foreach (var c in dg.Columns)
                    {
                        if (c == column)
                        {
                            c.SortDirection = direction;
                        }
                        else
                        {
                            c.SortDirection = null;
                        }
                    }
                }

                // Sorting is applied through the default view of ItemsSource; if that view is not
                // a ListCollectionView, header arrows change but the items are not reordered.
                if (CollectionViewSource.GetDefaultView(dg.ItemsSource) is ListCollectionView collectionView)
                {
                    // CustomSort cannot be set while the view is editing or adding an item. The
                    // pending row edit is committed first, and cancelled if it cannot be committed.
                    if (collectionView.IsEditingItem || collectionView.IsAddingNew)
                    {
                        // The second argument asks the grid to leave edit mode once the row is
                        // committed.
                        dg.CommitEdit(DataGridEditingUnit.Row, true);
                    }
                    if (collectionView.IsEditingItem || collectionView.IsAddingNew)
                    {
                        dg.CancelEdit(DataGridEditingUnit.Row);
                    }
                    // Assigning CustomSort makes the view use this comparer in place of any
                    // SortDescriptions, and the view refreshes with the new order.
                    collectionView.CustomSort = comparer;
                }
            }
        }
    }
}
