/*
 * Sorts shared-file rows by a column under fixed precedence. An unsorted column makes every pair
 * equal, and up-level items come before all others in either direction. A folder and a non-folder
 * are placed by direction alone. Within two folders or two FileItems, a group item goes before a
 * non-group item with the same FileUrl. All remaining pairs go to a Simple-mode ColumnComparer.
 */
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using GalsaRio.Common.Wpf.Comparers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Comparers
{
    public class SharedFilesColumnComparer : IComparer
    {
        // For default comparer
        IComparer defaultComparer;
        public DataGridColumn Column { get; set; }

        public int Compare(object x, object y)
        {
            if (Column.SortDirection == null)
                return 0;

            SharedFileItem fileX = x as SharedFileItem;
            SharedFileItem fileY = y as SharedFileItem;

            if (defaultComparer == null)
                defaultComparer = new ColumnComparer(this.Column, ComparerMode.Simple);

            // Up-level placement ignores SortDirection: an up-level x gives -1 and an up-level y
            // gives 1, keeping such items ahead of the rest.
            if (fileX.IsUpLevelItem && fileY.IsUpLevelItem)
            {
                return defaultComparer.Compare(fileX, fileY);
            }
            else if (fileX.IsUpLevelItem)
                return -1;
            else if (fileY.IsUpLevelItem)
                return 1;

            if ((fileX.File is FolderItem) && (fileY.File is FolderItem))
            {
                // The group rule also ignores direction and needs equal FileUrl values; two group
                // items, or different URLs, fall through to the column comparer.
                if ((fileX.IsGroupItem) && !(fileY.IsGroupItem) && (fileX.File.FileUrl.Equals(fileY.File.FileUrl)))
                {
                    return -1;
                }
                else if ((fileY.IsGroupItem) && !(fileX.IsGroupItem) && (fileX.File.FileUrl.Equals(fileY.File.FileUrl)))
                {
                    return 1;
                }
                else
                    return defaultComparer.Compare(x, y);
            }
            else if (fileX.File is FolderItem)
            {
                if (Column.SortDirection == ListSortDirection.Ascending)
                    return 1;
                else
                    return -1;
            }
            else if (fileY.File is FolderItem)
            {
                if (Column.SortDirection == ListSortDirection.Ascending)
                    return -1;
                else
                    return 1;
            }
            else
            {
                // A pair where neither item is a FolderItem but not both are FileItems skips the
                // group rule.
                if ((fileX.File is FileItem) && (fileY.File is FileItem))
                {
                    if ((fileX.IsGroupItem) && !(fileY.IsGroupItem) && (fileX.File.FileUrl.Equals(fileY.File.FileUrl)))
                    {
                        return -1;
                    }
                    else if ((fileY.IsGroupItem) && !(fileX.IsGroupItem) && (fileX.File.FileUrl.Equals(fileY.File.FileUrl)))
                    {
                        return 1;
                    }
                }

                return defaultComparer.Compare(x, y);
            }
        }
    }
}
