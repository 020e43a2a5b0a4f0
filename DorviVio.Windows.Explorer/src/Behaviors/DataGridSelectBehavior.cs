/*
 * Lets a bound list drive the selection of a DataGrid or ListView. When the attached ItemsToSelect
 * value changes, each listed object that is in the control's Items and not yet selected is added
 * to SelectedItems. A null or empty list clears the selection instead.
 */
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace DorviVio.Windows.Explorer.Behaviors
{
    public class DataGridSelectBehavior
    {
        public static readonly DependencyProperty ItemsToSelectProperty =
         DependencyProperty.RegisterAttached("ItemsToSelect", typeof(IList<object>), typeof(DataGridSelectBehavior), new PropertyMetadata(OnItemsToSelectChanged));

        public static IList<object> GetItemsToSelect(DependencyObject dataGrid)
        {
            return (IList<object>)dataGrid.GetValue(ItemsToSelectProperty);
        }
        public static void SetItemsToSelect(DependencyObject dataGrid, IList<object> value)
        {
            dataGrid.SetValue(ItemsToSelectProperty, value);
        }
        /// <summary>
        /// Runs only when the property gets a different value, so changing the contents of the same
        /// list instance does not reselect anything.
        /// </summary>
        private static void OnItemsToSelectChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {

            if (dep is DataGrid dataGrid)
            {
                IList<object> itemsToSelect = (IList<object>)e.NewValue;
                if (itemsToSelect != null && itemsToSelect.Count > 0)
                {
                    // Items are only added. Objects already selected but missing from the new list
                    // stay selected, and objects not in Items are skipped.
                    foreach (var obj in itemsToSelect)
                    {
                        if (dataGrid.Items.Contains(obj) && !dataGrid.SelectedItems.Contains(obj))
                        {
                            dataGrid.SelectedItems.Add(obj);
                        }
                    }
                }
                else if (dataGrid.SelectedItems.Count > 0)
                {
                    // Reached for a null or empty list, and only when something is currently
                    // selected.
                    dataGrid.UnselectAll();
                }
            }
            else if (dep is ListView listView)
            {
                // Same steps as the DataGrid branch, applied to the ListView's Items and
                // SelectedItems; any other element type is ignored.
                IList<object> itemsToSelect = (IList<object>)e.NewValue;
                if (itemsToSelect != null && itemsToSelect.Count > 0)
                {
                    foreach (var obj in itemsToSelect)
                    {
                        if (listView.Items.Contains(obj) && !listView.SelectedItems.Contains(obj))
                        {
                            listView.SelectedItems.Add(obj);
                        }
                    }
                }
                else if (listView.SelectedItems.Count > 0)
                {
                    listView.UnselectAll();
                }
            }
        }
    }
}
