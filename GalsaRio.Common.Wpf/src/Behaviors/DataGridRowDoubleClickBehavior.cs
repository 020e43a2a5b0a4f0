/*
 * Calls a method on a DataGrid's DataContext when a selected row is double-clicked. Setting
 * MethodName creates an instance that hooks row loading and unloading to add and remove a
 * MouseDoubleClick handler on each row. That handler looks up the named non-public instance method
 * by reflection and passes it the row's item.
 */
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalsaRio.Common.Wpf.Behaviors
{
    /// <summary>
    /// Only the double-click handler opts back into the logging aspect; the rest of the class is
    /// excluded.
    /// </summary>
    [Log(AttributeExclude = true)]
    public sealed class DataGridRowDoubleClickBehavior
    {
        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.RegisterAttached("MethodName", typeof(string), typeof(DataGridRowDoubleClickBehavior),
                new FrameworkPropertyMetadata(OnMethodNameChanged));

        public static string GetMethodName(DependencyObject dataGrid)
        {
            return (string)dataGrid.GetValue(MethodNameProperty);
        }

        public static void SetMethodName(DependencyObject dataGrid, string value)
        {
            dataGrid.SetValue(MethodNameProperty, value);
        }

        private static void OnMethodNameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = obj as DataGrid;

            if (dataGrid is not null)
                new DataGridRowDoubleClickBehavior(dataGrid);
        }

        public DataGridRowDoubleClickBehavior(DataGrid dataGrid)
        {
            this.dataGrid = dataGrid;

            this.dataGrid.LoadingRow += (s, e) =>
            {
                e.Row.MouseDoubleClick += MouseDoubleClickHandler;
            };

            this.dataGrid.UnloadingRow += (s, e) =>
            {
                // Removing the handler when a row unloads keeps recycled, virtualized rows from
                // collecting duplicate handlers when they load again.
                e.Row.MouseDoubleClick -= MouseDoubleClickHandler;
            };
        }

        [Log]
        private void MouseDoubleClickHandler(object sender, MouseButtonEventArgs args)
        {
            if (sender is DataGridRow row && row.IsSelected)
            {
                string methodName = GetMethodName(dataGrid);
                // The DataContext must be non-null here. The target must be a non-public instance
                // method that takes the row item as its single argument; if none is found, a
                // MissingMethodException carrying the name is thrown.
                MethodInfo method = dataGrid.DataContext.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (method == null)
                {
                    throw new MissingMethodException(methodName);
                }

                method.Invoke(dataGrid.DataContext, new object[] { row.DataContext });
            }
        }
        private DataGrid dataGrid;
    }
}
