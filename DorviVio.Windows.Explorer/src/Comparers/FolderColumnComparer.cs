/*
 * Sorts grid rows by a column for rows that expose IsFolder through IFolderColumnComparer. An
 * unsorted column makes every pair equal, same-kind pairs go to a Simple-mode ColumnComparer, and
 * a pair of one folder and one non-folder is decided only by the sort direction.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;

using GalsaRio.Common.Wpf.Comparers;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;

namespace DorviVio.Windows.Explorer.Comparers
{
    public class FolderColumnComparer : IComparer
    {
        // For default comparer
        IComparer defaultComparer;
        public DataGridColumn Column { get; set; }

        public int Compare(object x, object y)
        {
            if (Column.SortDirection == null)
                return 0;

            IFolderColumnComparer fileX = x as IFolderColumnComparer;
            IFolderColumnComparer fileY = y as IFolderColumnComparer;

            // Created on the first comparison and reused, so the Column in place at that moment is
            // the one it sorts by.
            if (defaultComparer == null)
                defaultComparer = new ColumnComparer(this.Column, ComparerMode.Simple);

            if (fileX.IsFolder && fileY.IsFolder)
            {
                return defaultComparer.Compare(x, y);
            }
            else if (fileX.IsFolder)
            {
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
