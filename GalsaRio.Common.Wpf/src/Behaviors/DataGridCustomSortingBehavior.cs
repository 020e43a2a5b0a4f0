/*
 * Replaces a DataGrid's built-in column sorting with a comparer assigned to the default collection
 * view. Enabling IsEnabled subscribes OnDataGridSorting to the grid's Sorting event through a weak
 * event manager. On each sort request the handler picks a comparer for the column and resets the
 * other columns' directions. It then toggles the clicked column's direction, sets CustomSort,
 * optionally notifies the DataContext and marks the event handled.
 */
using GalsaRio.Common.Wpf.Comparers;
using GalsaRio.Log;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GalsaRio.Common.Wpf.Behaviors
{
    public class DataGridCustomSortingBehavior
    {
        public static readonly DependencyProperty CustomSorterProperty =
            DependencyProperty.RegisterAttached("CustomSorter",
            typeof(IComparer), typeof(DataGridCustomSortingBehavior),
                new PropertyMetadata());

        public static IComparer GetCustomSorter(DependencyObject dataGrid) =>
            (IComparer)dataGrid.GetValue(DataGridCustomSortingBehavior.CustomSorterProperty);

        public static void SetCustomSorter(DependencyObject dataGrid, IComparer value) =>
            dataGrid.SetValue(DataGridCustomSortingBehavior.CustomSorterProperty, value);

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                typeof(bool), typeof(DataGridCustomSortingBehavior),
                    new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject dataGrid) =>
            (bool)dataGrid.GetValue(DataGridCustomSortingBehavior.IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject dataGrid, bool value) =>
            dataGrid.SetValue(DataGridCustomSortingBehavior.IsEnabledProperty, value);

        public static readonly DependencyProperty SortingChangedCallbackProperty =
            DependencyProperty.RegisterAttached("SortingChangedCallback",
                typeof(string), typeof(DataGridCustomSortingBehavior),
                    new PropertyMetadata(null));

        public static string GetSortingChangedCallback(DependencyObject dataGrid) =>
            (string)dataGrid.GetValue(SortingChangedCallbackProperty);

        public static void SetSortingChangedCallback(DependencyObject dataGrid, string value) =>
            dataGrid.SetValue(SortingChangedCallbackProperty, value);

        private static void OnIsEnabledChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e) // Simply run when attached property attached
        {
            var dataGrid = (DataGrid)dep;
            // The cast above requires the target to be a DataGrid; any other element throws.
            // Setting the value back to false removes the same static handler.
            if ((bool)e.NewValue)
                WeakEventManager<DataGrid, DataGridSortingEventArgs>.AddHandler(dataGrid, "Sorting", OnDataGridSorting);
            else
                WeakEventManager<DataGrid, DataGridSortingEventArgs>.RemoveHandler(dataGrid, "Sorting", OnDataGridSorting);
        }

        private static readonly ILogger<DataGridCustomSortingBehavior> Logger = GalsaRio.Log.Logger.GetLogger<DataGridCustomSortingBehavior>();

        /// <summary>
        ///     Custom Event Sorting: simply just 
        ///     - setting CustomSort on collectionView
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnDataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            if (dataGrid is null)
                return;

            DataGridColumn column = e.Column;
            if (column is null)
                return;

            IComparer comparer = GetColumnComparer(column);

            ListCollectionView dataView = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource) as ListCollectionView;
            // If there is no ListCollectionView, because ItemsSource is null or is not a list, the
            // method returns before e.Handled is set, so the DataGrid's default sorting runs
            // instead.
            if (dataView is null)
                return;

            foreach (DataGridColumn otherColumn in dataGrid.Columns)
                if (otherColumn != column)
                    otherColumn.SortDirection = null;

            // The direction cycles from none to Ascending, then Descending, then Ascending again.
            // For example, three clicks on one header give Ascending, Descending, Ascending. The
            // other columns were cleared above, so only this column shows a direction.
            if (!column.SortDirection.HasValue)
                column.SortDirection = ListSortDirection.Ascending;
            else if (column.SortDirection == ListSortDirection.Ascending)
                column.SortDirection = ListSortDirection.Descending;
            else if (column.SortDirection == ListSortDirection.Descending)
                column.SortDirection = ListSortDirection.Ascending;

            // The direction is updated before CustomSort is assigned, and the assignment makes the
            // view re-sort, so a comparer that reads its column's SortDirection sees the new
            // value.
            dataView.CustomSort = comparer;

            if (dataGrid.DataContext is not null)
            {
                var callbackName = GetSortingChangedCallback(dataGrid);
                if (!string.IsNullOrEmpty(callbackName))
                {
                    // The callback must be a public instance method on the DataContext. It
                    // receives SortMemberPath and the new direction, and any exception it throws
                    // is logged rather than propagated.
                    var callback = dataGrid.DataContext.GetType().GetMethod(callbackName, BindingFlags.Instance | BindingFlags.Public);
                    if (callback is not null)
                    {
                        try
                        {
                            callback.Invoke(dataGrid.DataContext, new object[] { column.SortMemberPath, column.SortDirection });
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, "");
                        }
                    }
                }
            }

            // Marking the event handled stops the DataGrid from applying its own SortDescriptions
            // on top of the custom sort.
            e.Handled = true;
        }

        public static IComparer GetColumnComparer(DataGridColumn column)
        {
            // CustomSorter is read from the column itself, so each column can carry its own
            // comparer. If the comparer type has a public Column property, it is set by reflection
            // to the clicked column, so one instance shared by several columns is retargeted on
            // each sort.
            IComparer comparer = (IComparer)column.GetValue(DataGridCustomSortingBehavior.CustomSorterProperty);
            if (comparer is not null)
            {
                Type comparerType = comparer.GetType();
                PropertyInfo columnProperty = comparerType.GetProperty("Column");
                columnProperty?.SetValue(comparer, column);
            }
            else
            {
                // When the column has no CustomSorter, a new ColumnComparer in Simple mode is
                // created on every sort.
                comparer = new ColumnComparer(column, ComparerMode.Simple); // default
            }

            return comparer;
        }
    }
}
