#region Code description
/* 
Description: Code from http://stackoverflow.com/questions/4044567/binding-wpf-datagrid-as-sorted-to-simple-sorting-algorithm
*/
#endregion

using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace GalsaRio.Common.Wpf.Comparers
{
    //https://stackoverflow.com/questions/8152431/natural-sorting-algorithm
    public class ColumnComparer : IComparer
    {
        /// <summary>
        /// SortDirection and SortMemberPath are read from this column on every comparison, so the
        /// comparer follows later changes to them.
        /// </summary>
        private readonly DataGridColumn column;

        /// <summary>
        /// Logical mode compares the ToString forms of the values through StrCmpLogicalW; Simple
        /// mode uses IComparable.CompareTo.
        /// </summary>
        private ComparerMode _mode;

        public ColumnComparer(DataGridColumn column, ComparerMode mode = ComparerMode.Simple)
        {
            this.column = column;

            _mode = mode;
        }

        /// <summary>
        /// Compares two row items by the column's sort property, and with no sort direction every
        /// pair counts as equal. Null rows and null values sort first in ascending order and last
        /// in descending order.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            if (x == y || column.SortDirection == null)
                return 0;

            if (x == null)
                return column.SortDirection == ListSortDirection.Ascending ? -1 : 1;

            if (y == null)
                return column.SortDirection == ListSortDirection.Ascending ? 1 : -1;

            // The lookup uses reflection by property name. A SortMemberPath that names no public
            // property of the item gives null, which then sorts like a null value; a dotted path
            // is looked up as one single name.
            var propertyX = x.GetType().GetProperty(column.SortMemberPath)?.GetValue(x);
            var propertyY = y.GetType().GetProperty(column.SortMemberPath)?.GetValue(y);

            string valueTitleX = string.Empty;
            string valueTitleY = string.Empty;

            // The strings are filled only in Logical mode; in Simple mode they stay empty and
            // unused.
            if(_mode == ComparerMode.Logical)
            {
                valueTitleX = propertyX?.ToString();
                valueTitleY = propertyY?.ToString();
            }            

            // Descending swaps the operands instead of negating the result: for values 2 and 5,
            // ascending gives 2.CompareTo(5) < 0 and descending gives 5.CompareTo(2) > 0. A value
            // that is not IComparable makes the pair equal.
            return column.SortDirection != ListSortDirection.Ascending
                ? (propertyX == propertyY || propertyX == propertyY)
                    ? 0
                    : propertyX != null
                        ? propertyY != null
                            ? propertyY is IComparable
                                ? _mode == ComparerMode.Logical ? SafeNativeMethods.StrCmpLogicalW(valueTitleY, valueTitleX) : ((IComparable)propertyY).CompareTo(propertyX)
                                : 0
                            : -1
                        : 1
                : (propertyX == propertyY || propertyX == propertyY)
                    ? 0
                    : propertyX != null
                        ? propertyY != null
                            ? propertyX is IComparable
                                ? _mode == ComparerMode.Logical ? SafeNativeMethods.StrCmpLogicalW(valueTitleX, valueTitleY) : ((IComparable)propertyX).CompareTo(propertyY)
                                : 0
                            : 1
                        : -1;
        }

        private static string GetTitleWOExt(object value)
        {
            string valueTitle = value.ToString();
            int index = valueTitle.LastIndexOf('.');
            return index == -1 ? valueTitle : valueTitle.Substring(0, index);
        }

        /// <summary>
        /// A public shortcut to the same logical string comparison, with no column involved.
        /// </summary>
        public static int CompareTo(string xTitle, string yTitle)
        {
            return SafeNativeMethods.StrCmpLogicalW(xTitle, yTitle);
        }
    }
}
