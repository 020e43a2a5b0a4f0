/*
 * Clears a DataGrid's or ListView's selection when the user releases a mouse button over empty
 * space in it. An attached IsEnabled flag hooks or unhooks one handler for both left and right
 * button-up preview events. On a DataGrid, right-clicking a cell outside the current selection
 * selects that cell's item. On a ListView, clearing a selection of exactly one item also commits a
 * rename in progress through the main window's state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf.Utils;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public class ItemsControlWhitespaceClickUnselectAllBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                typeof(bool),
                typeof(ItemsControlWhitespaceClickUnselectAllBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static Boolean GetEnabled(DependencyObject dataGrid)
        {
            return (Boolean)dataGrid.GetValue(IsEnabledProperty);
        }
        public static void SetIsEnabled(DependencyObject dataGrid, Boolean value)
        {
            dataGrid.SetValue(IsEnabledProperty, value);
        }
        private static void OnIsEnabledChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            // The property must only be set on an ItemsControl; any other element makes this cast
            // throw InvalidCastException.
            var element = (ItemsControl)dep;
            if ((Boolean)e.NewValue)
            {
                element.PreviewMouseLeftButtonUp += DataGrid_PreviewMouseButtonUp;
                element.PreviewMouseRightButtonUp += DataGrid_PreviewMouseButtonUp;
            }
            else
            {
                element.PreviewMouseLeftButtonUp -= DataGrid_PreviewMouseButtonUp;
                element.PreviewMouseRightButtonUp -= DataGrid_PreviewMouseButtonUp;
            }
        }

        /// <summary>
        /// Preview events tunnel down to the control before its own mouse-up handling runs.
        /// </summary>
        private static void DataGrid_PreviewMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false;  //Set this to true to NOT let go of the item.

            var datgrid = sender as DataGrid;
            var listview = sender as ListView;
            if (datgrid != null)
            {
                var parent = e.OriginalSource as DependencyObject;
                // With this predicate, a null result means the click landed outside every cell,
                // column header and scroll bar, which counts as empty space.
                var target = VisualTreeUtil.FindParent(parent, p => p is DataGridCell || p is DataGridColumnHeader || p is ScrollBar);
                if (target == null)
                {
                    datgrid.UnselectAll();
                    datgrid.CommitEdit();
                }
                else
                {
                    // A right-click on a row that is already part of a multi-selection keeps that
                    // selection; otherwise the clicked row's item alone becomes selected.
                    if (target is DataGridCell cell && e.ChangedButton == MouseButton.Right && !datgrid.SelectedItems.Contains(cell.DataContext))
                    {
                        datgrid.SelectedItem = cell.DataContext;
                    }
                }
            }
            else if (listview != null)
            {
                var parent = e.OriginalSource as DependencyObject;
                var target = VisualTreeUtil.FindParent(parent, p => p is ListViewItem || p is ScrollBar);
                if (target == null)
                {
                    var count = listview.SelectedItems.Count;
                    // Only a single selection is remembered: with one item selected at index 2,
                    // index is 2; with three items selected, index is -1 and nothing is committed.
                    var index = count == 1 ? listview.SelectedIndex : -1;
                    listview.UnselectAll();

                    if (index >= 0)
                    {
                        // The container is looked up by the remembered index after UnselectAll,
                        // and its TextBox supplies the edited text and its Tag.
                        var itemContainer = (ListViewItem)listview.ItemContainerGenerator.ContainerFromIndex(index);
                        var textBox = VisualTreeUtil.FindChild<TextBox>(itemContainer);
                        var storageItem = itemContainer.DataContext as StorageItem;
                        // The main window's DataContext must be a MainWindowState; the commit
                        // command receives the item, the TextBox Tag and the TextBox text in that
                        // order.
                        var window = (VisualTreeUtil.FindParent(listview, p => p is Window) as Window)?.DataContext as MainWindowState;
                        if (window?.IsEditing == true)
                            window?.ListViewCommitEditingCommand.Execute(new List<object>() { storageItem, textBox.Tag, textBox.Text });
                    }
                }
            }
        }
    }
}
