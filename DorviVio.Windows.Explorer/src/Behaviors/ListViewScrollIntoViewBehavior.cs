/*
 * Scrolls a ListView to its selected item after a selection change, but only while exactly one
 * item is selected, so a multi-selection does not move the list. The scroll is queued on the
 * dispatcher after a layout pass, and errors are logged as warnings.
 */
using GalsaRio.Log;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;


namespace DorviVio.Windows.Explorer.Behaviors
{
    public class ListViewScrollIntoViewBehavior : Behavior<ListView>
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
                ListView list = sender as ListView;
                if (list is not null && list.SelectedItem != null && list.SelectedItems.Count == 1)
                    await list.Dispatcher.InvokeAsync(() =>
                    {
                        list.UpdateLayout();
                        // Both conditions are tested again because the selection can change before
                        // the queued work runs. A second item selected in the meantime cancels the
                        // scroll.
                        if (list.SelectedItem != null && list.SelectedItems.Count == 1)
                            list.ScrollIntoView(list.SelectedItem);
                    });
            }
            catch (System.Exception ex)
            {
                Logger.Warn(ex);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
