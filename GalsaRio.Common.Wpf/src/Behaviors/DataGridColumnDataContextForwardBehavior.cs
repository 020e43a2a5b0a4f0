/*
 * Forwards a DataGrid's DataContext onto its columns. Columns are not part of the visual or
 * logical tree, so they do not inherit it, and without this a binding such as one in a row context
 * menu cannot resolve against the grid's context. The static constructor routes DataContext
 * changes on every DataGrid to OnDataContextChanged. That handler pushes the new value to each
 * column unless the column sets SkipForwarding. Turning IsEnabled on creates an instance that
 * watches for added columns and at once forwards the current context, so columns that already
 * exist and columns added later both receive it.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace GalsaRio.Common.Wpf.Behaviors
{
    /// <summary>
    /// Custom attached behavior for DataGrid that forwards DataContext to DataGridColumn.<br/>
    /// Allows binding of content on DataGrid row triggered context menu to DataGridColumn.<br/>
    /// <br/>
    /// https://wpf-tutorial.com/datagrid/binding-a-context-menu-to-a-datagrid-column/
    /// </summary>
    public sealed class DataGridColumnDataContextForwardBehavior
    {
        /// <summary>
        /// Forwarding happens only while this is true on the DataGrid. It is checked on each
        /// context change and on each column addition, so turning it off stops further forwarding
        /// but leaves values already set on columns.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(DataGridColumnDataContextForwardBehavior),
            new FrameworkPropertyMetadata(false, OnIsEnabledChanged));
        /// <summary>DataGridColumn property used to skip forwarding the DataContext to that column.</summary>
        public static readonly DependencyProperty SkipForwardingProperty =
            DependencyProperty.RegisterAttached("SkipForwarding", typeof(bool), typeof(DataGridColumnDataContextForwardBehavior),
            new FrameworkPropertyMetadata(false, OnIsEnabledChanged));

        static DataGridColumnDataContextForwardBehavior()
        {
            var dataContextDP = FrameworkElement.DataContextProperty
                .AddOwner(typeof(DataGridColumn));

            // Overriding the DataGrid metadata keeps DataContext inheriting while adding a change
            // callback for every DataGrid, not just enabled ones; the callback itself filters on
            // IsEnabled.
            FrameworkElement.DataContextProperty.OverrideMetadata(typeof(DataGrid), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.Inherits, OnDataContextChanged));
        }

        public DataGridColumnDataContextForwardBehavior(DataGrid dataGrid)
        {
            this.dataGrid = dataGrid;
            // The column collection's event holds a reference to this instance, which keeps the
            // instance alive as long as the grid's column collection is.
            dataGrid.Columns.CollectionChanged += DataGridColumns_CollectionChanged;
        }
        private DataGrid dataGrid;

        private void DataGridColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled, and only while a DataContext exists; a column whose
            // SkipForwarding is true is left alone.
            if (GetIsEnabled(dataGrid) && dataGrid.DataContext != null)
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (DataGridColumn newColumn in e.NewItems)
                        if (!GetSkipForwarding(newColumn))
                            newColumn.SetValue(FrameworkElement.DataContextProperty, dataGrid.DataContext);
        }

        public static void OnDataContextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is DataGrid dg)
                if (GetIsEnabled(dg))
                    foreach (DataGridColumn c in dg.Columns)
                        if (!GetSkipForwarding(c))
                            c.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
        }

        private static void OnIsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is DataGrid dataGrid)
            {
                new DataGridColumnDataContextForwardBehavior(dataGrid);

                if (e.NewValue is bool) // Standard change handling
                    if ((bool)e.NewValue && dataGrid.DataContext != null)
                        OnDataContextChanged(obj, new DependencyPropertyChangedEventArgs(FrameworkElement.DataContextProperty, dataGrid.DataContext, dataGrid.DataContext));
            }
        }

        public static bool GetIsEnabled(DependencyObject dataGrid)
        {
            return (bool)dataGrid.GetValue(IsEnabledProperty);
        }
        public static void SetIsEnabled(DependencyObject dataGrid, bool value)
        {
            dataGrid.SetValue(IsEnabledProperty, value);
        }

        public static bool GetSkipForwarding(DependencyObject dataGridColumn)
        {
            return (bool)dataGridColumn.GetValue(SkipForwardingProperty);
        }
        public static void SetSkipForwarding(DependencyObject dataGridColumn, bool value)
        {
            dataGridColumn.SetValue(SkipForwardingProperty, value);
        }
    }
}
