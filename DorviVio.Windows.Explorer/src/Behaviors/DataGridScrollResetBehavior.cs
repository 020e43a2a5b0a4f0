/*
 * Attached property that scrolls a DataGrid's inner ScrollViewer back to its left edge whenever
 * the bound value changes to something non-null. Vertical position is left as it is.
 */
using System.Windows;
using System.Windows.Controls;
using GalsaRio.Common.Wpf.Utils;


namespace DorviVio.Windows.Explorer.Behaviors
{
    public class DataGridScrollResetBehavior
    {
        public static readonly DependencyProperty ScrollResetProperty =
            DependencyProperty.RegisterAttached("ScrollReset", typeof(object), typeof(DataGridScrollResetBehavior), new PropertyMetadata(OnScrollResetPropertyChanged));

        public static object GetScrollReset(DependencyObject dataGrid)
        {
            return dataGrid.GetValue(ScrollResetProperty);
        }

        public static void SetScrollReset(DependencyObject dataGrid, object value)
        {
            dataGrid.SetValue(ScrollResetProperty, value);
        }

        private static void OnScrollResetPropertyChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = dep as DataGrid;
            var newValue = e.NewValue;
            if (dataGrid != null && newValue != null)
            {
                // Takes the ScrollViewer found in the grid's visual tree; if none is found,
                // nothing happens.
                var scrollViewer = VisualTreeUtil.FindChild<ScrollViewer>(dataGrid);
                scrollViewer?.ScrollToHorizontalOffset(0);
            }
        }
    }
}
