/*
 * Sorts favourites grid rows by a column while keeping folder rows apart. Every pair compares
 * equal while the column has no sort direction; two folders or two non-folders go to a Simple-mode
 * ColumnComparer, and a mixed pair is decided by folder status and direction alone.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;

using GalsaRio.Common.Wpf.Comparers;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;

namespace DorviVio.Windows.Explorer.Comparers
{
    public class FavouritesColumnComparer : IComparer
    {
        // For default comparer
        IComparer defaultComparer;
        public DataGridColumn Column { get; set; }

        public int Compare(object x, object y)
        {
            if (Column.SortDirection == null)
                return 0;

            FavouriteItemEx fileX = x as FavouriteItemEx;
            FavouriteItemEx fileY = y as FavouriteItemEx;

            // Built once, on the first comparison, from the Column set at that time.
            if (defaultComparer == null)
                defaultComparer = new ColumnComparer(this.Column, ComparerMode.Simple);

            if (fileX.IsFolder && fileY.IsFolder)
            {
                return defaultComparer.Compare(x, y);
            }
            else if (fileX.IsFolder)
            {
                // With only x a folder the result is 1 under Ascending and -1 under Descending,
                // the one other direction left after the null check.
                if (Column.SortDirection == ListSortDirection.Ascending)
                    return 1;
                else
                    return -1;
            }
            else if (fileY.IsFolder)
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
