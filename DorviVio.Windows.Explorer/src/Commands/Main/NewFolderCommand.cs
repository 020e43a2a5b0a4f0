/*
 * Adds a placeholder folder at the top of the visible grid or list view of a folder's contents,
 * and then starts the inherited rename flow on it. The folder name comes from the application's
 * "StringNewFolder" resource, with " (n)" appended until it differs from every title in the view,
 * ignoring case. The new item is selected, and FileRenameCommand.Execute then runs with the same
 * parameter list and isRename cleared.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class NewFolderCommand : FileRenameCommand
    {
        private static string sNewFolderName
        {
            get
            {
                return System.Windows.Application.Current.Resources["StringNewFolder"] as string;
            }
        }

        public override void Execute(object parameter)
        {
            IList<object> items = parameter as IList<object>;
            if (items == null) return;

            // The parameter is read by position as [DataGrid, ListView, FolderItem]. A missing or
            // wrongly typed element becomes null here and is handled by the two-element fallback
            // below.
            DataGrid gridPanel = items.Count > 0 ? items[0] as DataGrid : null;
            ListView listPanel = items.Count > 1 ? items[1] as ListView : null;
            FolderItem selectedItem = items.Count > 2 ? items[2] as FolderItem : null;
            if (gridPanel == null || listPanel == null)
            {
                // Two-element form: [grid or list, parent folder]. If the first element is not a
                // grid it is read as the list, and the second element is always taken as the
                // folder.
                if (items.Count == 2)
                {
                    if (gridPanel == null)
                        listPanel = items[0] as ListView;
                    selectedItem = items[1] as FolderItem;
                }
            }
            if (selectedItem != null)
            {
                if (gridPanel != null && gridPanel.Visibility == System.Windows.Visibility.Visible)
                {
                    // No folder is added while the grid is already editing, so an edit in progress
                    // is not interrupted.
                    if (FileRenameCommand.IsEditing(gridPanel)) return;

                    var i = gridPanel.ItemsSource as IList<StorageItem>;
                    if (i == null) return;
                    // The name search runs over a snapshot, so inserting into the bound list does
                    // not affect it.
                    var _list = i.ToList();

                    string name = sNewFolderName;
                    string folderTitle = name;
                    int counter = 1;
                    // With "New folder" and "New folder (1)" present, the loop tries "New folder
                    // (1)" and then "New folder (2)", stopping at the first free name. The
                    // comparison uses the invariant culture and ignores case.
                    while (_list.Exists(f => f.Title.Equals(folderTitle, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        folderTitle = $"{name} ({counter})";
                        counter++;
                    }
                    var folderItem = new FolderItem(folderTitle)
                    {
                        Parent = selectedItem,
                        IsFolder = true,
                        Modified = DateTime.Now
                    };
                    // The selection is cleared before the insert so that afterwards only the new
                    // folder is selected, and that selection is what the rename step acts on.
                    gridPanel.SelectedItems.Clear();
                    i.Insert(0, folderItem);
                    gridPanel.SelectedItem = folderItem;

                    // Marks the base call as working on a newly added item rather than on an
                    // existing item's rename.
                    isRename = false;
                    base.Execute(items);
                }
                else if (listPanel != null && listPanel.Visibility == System.Windows.Visibility.Visible)
                {
                    // The list branch repeats the grid branch but skips the IsEditing check, which
                    // only takes a DataGrid.
                    var i = listPanel.ItemsSource as IList<StorageItem>;
                    if (i == null) return;
                    var _list = i.ToList();

                    string name = sNewFolderName;
                    string folderTitle = name;
                    int counter = 1;
                    while (_list.Exists(f => f.Title.Equals(folderTitle, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        folderTitle = $"{name} ({counter})";
                        counter++;
                    }
                    var folderItem = new FolderItem(folderTitle)
                    {
                        Parent = selectedItem,
                        IsFolder = true,
                        Modified = DateTime.Now
                    };
                    listPanel.SelectedItems.Clear();
                    i.Insert(0, folderItem);
                    listPanel.SelectedItem = folderItem;

                    isRename = false;
                    base.Execute(items);
                }
            }
        }
    }
}
