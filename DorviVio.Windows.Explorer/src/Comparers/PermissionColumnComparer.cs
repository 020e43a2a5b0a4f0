/*
 * Sorts permission rows by a column, with a special case for two PermissionItems whose UserId
 * values have opposite signs and equal magnitude. An unsorted column makes every pair equal; any
 * other pair, including one that is not two PermissionItems, goes to a Simple-mode ColumnComparer.
 */
using GalsaRio.Common.Wpf.Comparers;
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;

namespace DorviVio.Windows.Explorer.Comparers
{
    public class PermissionColumnComparer : IComparer
    {
        // For default comparer
        IComparer defaultComparer;
        public DataGridColumn Column { get; set; }

        public int Compare(object x, object y)
        {
            if (Column.SortDirection == null)
                return 0;

            PermissionItem peopleX = x as PermissionItem;
            PermissionItem peopleY = y as PermissionItem;

            if (defaultComparer == null)
                defaultComparer = new ColumnComparer(this.Column, ComparerMode.Simple);

            // Avoid sorting problem between User & UserGroup
            int result = 0;
            if ((peopleX != null) && (peopleY != null))
            {
                // A zero UserId never enters this branch, since it is neither above nor below
                // zero.
                if (((peopleX.UserId > 0) && (peopleY.UserId < 0)) || ((peopleX.UserId < 0) && (peopleY.UserId > 0)))
                {
                    // Example: UserIds 7 and -7 with a column result of 1 give 1 under Ascending
                    // and -1 under Descending; 7 against -3 gives the column result unchanged.
                    if (Math.Abs(peopleX.UserId) == Math.Abs(peopleY.UserId))
                    {
                        if (Column.SortDirection == ListSortDirection.Ascending)
                            result = defaultComparer.Compare(peopleX, peopleY);
                        else
                            result = -defaultComparer.Compare(peopleX, peopleY);
                    }
                    else
                    {
                        result = defaultComparer.Compare(peopleX, peopleY);
                    }
                }
                else
                {
                    result = defaultComparer.Compare(peopleX, peopleY);
                }
            }
            else
            {
                result = defaultComparer.Compare(x, y);
            }

            return result;
        }
    }
}
