/*
 * Selects or clears the rows of the file grid or list in the active explorer view. The parameter
 * is either a DataGrid or a list holding a DataGrid first and a ListView second. In Default mode
 * each known view-model type is tested against the controls' DataContext. A later match overwrites
 * an earlier one, and no match leaves the selection as it is. Only a visible control is changed,
 * and the grid is tried before the list view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.TempFiles;

namespace DorviVio.Windows.Explorer.Commands
{
    /// <summary>
    /// Selects or clears every row of the visible grid or list. In Default mode the
    /// direction comes from the view model's "all selected" flag. Otherwise it always selects all.
    /// </summary>
    public class SelectAllCommand : ICommand
    {
        /// <summary>
        /// Any value other than Default skips the view-model checks and forces select-all.
        /// </summary>
        public SelectAllCommandMode Mode { get; set; }

        public event System.EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            DataGrid dataGrid = parameter as DataGrid;
            IList<object> list = parameter as IList<object>;

            //Mainwindow && Filemanager
            if (null == dataGrid && null == list)
                return;

            ListView listView = null;

            //Mainwindow filemanager
            if (null == dataGrid && list != null)
            {

                // Missing positions stay null. For example, a one-item list gives a grid and no
                // list view, and a first item that is not a DataGrid leaves the grid null.
                dataGrid = list.Count > 0 ? list[0] as DataGrid : null;
                listView = list.Count >1 ? list[1] as ListView : null;
            }

            //Mainwindow && Filemanager
            if (dataGrid == null && listView == null)
                return;

            // Stays null when no known view model matches. In that case neither branch at the end
            // runs and the selection is left unchanged.
            var canSelectAll = (bool?)null;

            if (Mode == SelectAllCommandMode.Default)
            {
                // The grid's DataContext is tried first, and the list view's is used only when the
                // grid is null or its context is not of this type.
                var filterMainWindow = (null == dataGrid ? null : dataGrid.DataContext as DorviVio.Windows.Explorer.ViewModel.Main.MainWindowState) ?? (null == listView ? null : listView.DataContext as DorviVio.Windows.Explorer.ViewModel.Main.MainWindowState);
                if (filterMainWindow != null)
                    canSelectAll = filterMainWindow.IsAllFilesAndFoldersSelected;

                var filterSharedFilesWindow= (null == dataGrid ? null : dataGrid.DataContext as SharedFilesUCState) ?? (null == listView ? null : listView.DataContext as SharedFilesUCState); 

                if (filterSharedFilesWindow != null)
                    canSelectAll = filterSharedFilesWindow.IsAllFilesAndFoldersSelected;


                var filterRecyclebinWindow= (null == dataGrid ? null : dataGrid.DataContext as RecycleBinUCState) ?? (null == listView ? null : listView.DataContext as RecycleBinUCState);

                if (filterRecyclebinWindow != null)
                    canSelectAll = filterRecyclebinWindow.IsAllFilesAndFoldersSelected;

                var filterFavouritesWindow= (null == dataGrid ? null : dataGrid.DataContext as FavouritesUCState) ?? (null == listView ? null : listView.DataContext as FavouritesUCState);

                if (filterFavouritesWindow != null)
                    canSelectAll = filterFavouritesWindow.IsAllFilesAndFoldersSelected;

                // History, temp files, watches and workflow views are looked up on the grid's
                // DataContext only, so a list view alone never matches them.
                var filterHistoryWindow = dataGrid?.DataContext as HistoryUCState;

                if (filterHistoryWindow != null)
                    canSelectAll = filterHistoryWindow.IsAllFilesAndFoldersSelected;

                var filterTempFilesWindow = dataGrid?.DataContext as TempFilesWindowState;

                if (filterTempFilesWindow!=null)
                  canSelectAll = filterTempFilesWindow.IsAllFilesSelected;

                var filterWatchesWindow = dataGrid?.DataContext as WatchesUCState;

                if (filterWatchesWindow != null)
                    canSelectAll = filterWatchesWindow.IsAllFilesAndFoldersSelected;

                var filterManageWorkflowWindow = dataGrid?.DataContext as ManageWorkflowWindowState;

                if (filterManageWorkflowWindow != null)
                    canSelectAll = filterManageWorkflowWindow.IsAllFilesAndFoldersSelected;

            }
            else
            {
                canSelectAll = true;
            }

            // A true flag selects every row and false clears them. A grid that is present but
            // hidden falls through to the list view.
            if (canSelectAll == true)
            {
                if (null != dataGrid && dataGrid.Visibility == Visibility.Visible)
                {
                    dataGrid.SelectAll();
                }
                else if (null != listView && listView.Visibility == Visibility.Visible)
                {
                    listView.SelectAll();
                }

            }
            else if (canSelectAll == false)
            {
                if (null != dataGrid && dataGrid.Visibility == Visibility.Visible)
                {
                    dataGrid.UnselectAll();
                }
                else if(null != listView && listView.Visibility == Visibility.Visible)
                {
                    listView.UnselectAll();
                }
            }
        }
    }
}
