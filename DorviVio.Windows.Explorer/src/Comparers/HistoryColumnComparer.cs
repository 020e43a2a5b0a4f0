/*
 * Sorts history rows first by their Grouping value and only within equal groupings by the column,
 * so the order of groups does not follow the sort direction; an unsorted column makes every pair
 * equal.
 */
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using GalsaRio.Common.Wpf.Comparers;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.Comparers
{
    public class HistoryColumnComparer : IComparer
    {
        // For default comparer
        IComparer defaultComparer;
        public DataGridColumn Column { get; set; }

        public int Compare(object x, object y)
        {
            if (Column.SortDirection == null)
                return 0;

            HistoryFileInfoEx historyX = x as HistoryFileInfoEx;
            HistoryFileInfoEx historyY = y as HistoryFileInfoEx;

            // Example: Grouping 1 against 2 gives -1 in either direction; equal groupings fall
            // through to the column comparison.
            defaultComparer = new ColumnComparer(this.Column, ComparerMode.Simple);

            // History grouping
            if (historyX.Grouping < historyY.Grouping)
                return -1;
            else if (historyY.Grouping < historyX.Grouping)
                return 1;
            else
                return defaultComparer.Compare(x, y);
        }
    }
}
