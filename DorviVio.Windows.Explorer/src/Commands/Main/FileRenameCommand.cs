/*
 * Starts in-place renaming of the single selected item in a visible DataGrid or ListView. Execute
 * takes one of these controls, or a list whose first entry is the DataGrid and whose second is the
 * ListView. On the grid path it makes the "Name" column editable, finds the cell through GetCell
 * and GetRow, begins the edit and finds the editing TextBox. On the list path it sets the item's
 * IsEditMode and finds the TextBox in the item container. Both paths then select the name without
 * its extension and focus the box. The helpers scroll and retry because row and cell containers
 * may not exist yet.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.Main;
using ListView=System.Windows.Controls.ListView;
using ListViewItem=System.Windows.Controls.ListViewItem;
using GalsaRio.Common.Wpf.Utils;
using DorviVio.Windows.Explorer.Behaviors;
using GalsaRio.Log;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using TextBox = System.Windows.Controls.TextBox;
using Task = System.Threading.Tasks.Task;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class FileRenameCommand : ICommand
    {
        public event System.EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual async void Execute(object parameter)
        {
            IList<object> parameters = parameter as IList<object>;
            DataGrid tableView = parameter as DataGrid;
            ListView listView = parameter as ListView;
            // Anything that is neither a list nor one of the two controls is ignored.
            if (parameters == null && tableView == null && listView == null) return;

            if (parameters != null)
            {
                tableView = parameters.Count > 0 ? parameters[0] as DataGrid : null;
                listView = parameters.Count > 1 ? parameters[1] as ListView : null;
            }

            // Handles a two-entry list of a ListView followed by a FolderItem, where the ListView
            // sits at index 0 instead of 1.
            if (tableView == null && listView == null && parameters.Count == 2 && parameters[1] is FolderItem)
            {
                listView = parameters[0] as ListView;
            }

            if (tableView != null || listView != null)
            {
                TextBox textBox = null;
                DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem storageItem = null;
                // The grid is used only while visible; a hidden grid falls through to the ListView
                // branch.
                if (tableView != null && tableView.Visibility == Visibility.Visible)
                {
                    Logger.Debug("Renaming from DataGrid...");
                    // Does not start a second edit while the window state already reports editing.
                    if ((tableView.DataContext as MainWindowState)?.IsEditing == true) return;

                    //Editable implementation
                    if (tableView.SelectedItems.Count == 1)
                    {
                        // Single throws if no column, or more than one column, has the header
                        // "Name".
                        DataGridColumn dgcFileName = tableView.Columns.Single(c => "Name".Equals(c.Header));
                        dgcFileName.IsReadOnly = false;
                        // Setting CurrentCell makes the Name column the CurrentColumn, so the
                        // DisplayIndex read on the next line is that column's index.
                        tableView.CurrentCell = new DataGridCellInfo(tableView.SelectedItem, dgcFileName);
                        DataGridCell cell = await GetCell(tableView, tableView.SelectedIndex, tableView.CurrentColumn.DisplayIndex);
                        textBox = cell.FindChild<TextBox>();
                        // If the cell already holds a TextBox, it is already editing, and the else
                        // branch returns without touching it.
                        if (cell != null && textBox == null)
                        {
                            cell.Focus();
                            // BeginEdit swaps in the editing template, so the TextBox is searched
                            // for again afterwards.
                            tableView.BeginEdit();
                            textBox = cell.FindChild<TextBox>();
                            storageItem = tableView.SelectedItem as DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem;
                            Logger.Debug("Renaming from DataGrid: textBox - {0}, storageItem - {1}", textBox, storageItem);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else if (listView != null && listView.Visibility == Visibility.Visible && listView.SelectedItems.Count == 1)
                {
                    // Returns if any item is already in edit mode, so only one rename runs at a
                    // time; the cast needs ItemsSource to be an ObservableCollection of
                    // StorageItem.
                    if (((ObservableCollection<DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem>) listView.ItemsSource).Where(s => s.IsEditMode).Count() > 0) return;

                    object selectedItem = listView.SelectedItem;
                    listView.ScrollIntoView(selectedItem);
                    // The short delay gives the list time to create the item container after
                    // scrolling, before ContainerFromItem is asked for it.
                    await Task.Delay(100);
                    var viewItem = (ListViewItem)listView.ItemContainerGenerator.ContainerFromItem(selectedItem);
                    storageItem = (DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem)viewItem.DataContext;
                    storageItem.IsEditMode = true; //will trigger ui update, ok
                    // Forces layout so the edit template is applied and its TextBox can be found.
                    listView.UpdateLayout();
                    textBox = viewItem.FindChild<TextBox>();
                    if(textBox != null) textBox.Text = storageItem.Title;
                    // The command attached through ListViewBeginningEditBehavior, if any, is told
                    // which item entered edit mode.
                    var command = ListViewBeginningEditBehavior.GetCommand(listView);
                    command?.Execute(storageItem);
                }

                if (textBox != null)
                {
                    textBox.SelectionStart = 0;
                    // Selects from the start up to the extension. For example, text of 11
                    // characters with an extension of 5 selects the first 6. With no storage item
                    // or no extension, the whole text is selected.
                    textBox.SelectionLength = textBox.Text.Length - (storageItem?.Extension?.Length ?? 0);
                    textBox.Focus();
                    // When isRename is set, the Tag keeps the title as it was when editing
                    // started; derived classes can clear the protected flag to skip this.
                    if (isRename)
                    {
                        textBox.Tag = storageItem?.Title;
                        Logger.Debug("Renaming from DataGrid: textBox.Tag - {0}", textBox.Tag);
                    } 
                }
            }
        }



        /// <summary>
        /// Returns the cell at a row index and a column index, or null when the row container
        /// cannot be obtained. If the row has no cells presenter yet, it scrolls to the cell, waits
        /// 100 ms and looks again.
        /// </summary>
        public async Task<DataGridCell> GetCell(DataGrid dataGrid, int row, int column)
        {
            DataGridRow rowContainer = GetRow(dataGrid, row);

            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = rowContainer.FindChild<DataGridCellsPresenter>();
                if (presenter == null)
                {
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    await Task.Delay(100);
                    presenter = rowContainer.FindChild<DataGridCellsPresenter>();
                }

                // The column argument is used directly as the container index within the row's
                // presenter.
                DataGridCell cell = (DataGridCell) presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // A second attempt is made after scrolling, this time without a delay.
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    cell = (DataGridCell) presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                
                return cell;
            }

            return null;
        }

        /// <summary>
        /// UpdateLayout and ScrollIntoView push the grid to create the row container. It is retried
        /// once and can still be null.
        /// </summary>
        public DataGridRow GetRow(DataGrid dataGrid, int index)
        {
            dataGrid.UpdateLayout();
            dataGrid.ScrollIntoView(dataGrid.Items[index]);
            DataGridRow row = (DataGridRow) dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// True only when a row is selected and its container exists and is in edit mode; no
        /// selection or an uncreated row gives false.
        /// </summary>
        public static bool IsEditing(DataGrid dataGrid)
        {
            int selectedIndex = dataGrid.SelectedIndex;

            if (selectedIndex >= 0)
            {
                return ((DataGridRow) dataGrid.ItemContainerGenerator.ContainerFromIndex(selectedIndex))?.IsEditing == true;
            }

            return false;
        }

        protected bool isRename = true;
    }
}
