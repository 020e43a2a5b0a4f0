/*
 * Keeps the selected row of a DataGrid on screen. On each selection change it takes the grid's
 * current item, or the selected item when the current one is null or not in Items. It scrolls to
 * that item only when its index lies outside a window computed from the inner ScrollViewer. The
 * scroll is queued on the dispatcher after a forced layout pass, and any exception is caught and
 * logged as a warning. The SelectionChanged hook is added on attach and removed on detach.
 */
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;


namespace DorviVio.Windows.Explorer.Behaviors
{
    public class DataGridScrollIntoViewBehavior: Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private async void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataGrid grid = sender as DataGrid;
                if (grid is not null)
                {
                    Logger.Debug($"CurrentItem: {grid.CurrentItem}, SelectedItem: {grid.SelectedItem}");
                    object item = grid.CurrentItem;
                    if (item == null || grid.Items.Contains(item) == false)
                        item = grid.SelectedItem;

                    if (item is not null)
                    {
                        // If the template holds no ScrollViewer this is null, the next line
                        // throws, and the catch below logs it.
                        var scrollViewer = VisualTreeUtil.FindChild<ScrollViewer>(grid);
                        int first = (int)scrollViewer.VerticalOffset;
                        // Offset and viewport height are read as row counts and truncated
                        // separately. For example, offset 10.4 and height 20.7 give first 10 and
                        // last 10 + 20 + 1 = 31, so index 31 stays put and index 32 scrolls. An
                        // index of -1 falls below first and also scrolls.
                        int last = (int)scrollViewer.VerticalOffset + (int)scrollViewer.ViewportHeight + 1;
                        int index = grid.Items.IndexOf(item);
                        if ( index < first || index > last)
                            await grid.Dispatcher.InvokeAsync(() =>
                             {
                                 grid.UpdateLayout();
                                 if(item is not null)
                                    grid.ScrollIntoView( item, null);
                             });
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Depth-first search over the visual tree that returns the first ScrollBar with the given
        /// orientation. Each child is checked before its own children are searched; the result is
        /// null when none is found.
        /// </summary>
        static ScrollBar GetScrollbar(DependencyObject dep, System.Windows.Controls.Orientation orientation)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {

                DependencyObject obj = VisualTreeHelper.GetChild(dep, i);
                if (obj is ScrollBar && ((ScrollBar)obj).Orientation == orientation)
                    return (ScrollBar)obj;

                ScrollBar sub = GetScrollbar(obj, orientation);
                if (sub != null)
                    return sub;

            }
            return null;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
