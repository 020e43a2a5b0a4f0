/*
 * Sorts file grid rows by a column, keeping FolderItem rows apart from other storage items. While
 * the column is unsorted every pair compares equal; two folders or two non-folders go to a
 * ColumnComparer built with Mode, and a mixed pair is settled by direction alone.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;

using GalsaRio.Common.Wpf.Comparers;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;

namespace DorviVio.Windows.Explorer.Comparers
{
    public class FilesColumnComparer : IComparer
    {
        // For default comparer
        IComparer defaultComparer;

        public DataGridColumn Column { get; set; }

        public ComparerMode Mode { get; set; }

        public int Compare(object x, object y)
        {
            if (Column.SortDirection == null)
                return 0;

            StorageItem fileX = x as StorageItem;
            StorageItem fileY = y as StorageItem;

            // Column and Mode are read once, at the first comparison; later changes to either do
            // not reach the cached comparer.
            if (defaultComparer == null)
                defaultComparer = new ColumnComparer(this.Column, this.Mode);

            if ((fileX is FolderItem) && (fileY is FolderItem))
            {
                return defaultComparer.Compare(x, y);
            }
            else if (fileX is FolderItem)
            {
                // Example: under Ascending, x a folder and y a file gives 1; the same pair under
                // Descending gives -1.
                if (Column.SortDirection == ListSortDirection.Ascending)
                    return 1;
                else
                    return -1;
            }
            else if (fileY is FolderItem)
            {
                if (Column.SortDirection == ListSortDirection.Ascending)
                    return -1;
                else
                    return 1;
            }
            else
            {
                return defaultComparer.Compare(x, y);
            }
        }
    }
}
