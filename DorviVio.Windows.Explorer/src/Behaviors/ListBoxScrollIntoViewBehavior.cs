/*
 * Scrolls a ListBox to its selected item after each selection change. The scroll is queued on the
 * dispatcher behind a layout pass, the selection is checked again inside the queued work, and
 * exceptions are logged as warnings.
 */
using GalsaRio.Log;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;


namespace DorviVio.Windows.Explorer.Behaviors
{
    public class ListBoxScrollIntoViewBehavior : Behavior<ListBox>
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
                ListBox list = sender as ListBox;
                if (list is not null && list.SelectedItem != null)
                    await list.Dispatcher.InvokeAsync(() =>
                       {
                           list.UpdateLayout();
                           // Checked again because the selection may have been cleared between the
                           // change and the queued call.
                           if (list.SelectedItem != null)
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
