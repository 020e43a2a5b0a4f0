/*
 * Attaches to a StackPanel, subscribes to its Loaded and IsVisibleChanged events while attached
 * and removes both on detach. ShowToolTip takes the TextBlock returned by VisualTreeUtil.FindChild
 * and, if the panel's Visibility is Visible, opens that TextBlock's tooltip for five seconds. A
 * plain tooltip value is first wrapped in a ToolTip control.
 */
using GalsaRio.Common.Wpf.Utils;
using Microsoft.Xaml.Behaviors;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace GalsaRio.Common.Wpf.Behaviors
{
    /// <summary>
    /// Can use this because the custom validator control is a stackpanel where you can add behaviors
    /// </summary>
    public class ValidatorShowToolTipWhenVisibleBehavior : Behavior<StackPanel>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ShowToolTip()
        {
            // This tests the panel's own Visibility setting, not IsVisible, so a Visible panel
            // inside a collapsed parent still passes.
            if (AssociatedObject.Visibility == System.Windows.Visibility.Visible)
            {
                TextBlock tb = VisualTreeUtil.FindChild<TextBlock>(AssociatedObject);
                if (tb is not null)
                {
                    ToolTip tooltip = tb.ToolTip as ToolTip;

                    // A tooltip given as a plain value, such as a string, is wrapped in a ToolTip
                    // placed below the TextBlock and stored back on it, so the next call finds a
                    // ToolTip and skips this step. A null tooltip shows nothing.
                    if (tooltip is null && tb.ToolTip is not null)
                    {
                        tooltip = new ToolTip()
                        {
                            Content = tb.ToolTip,
                            PlacementTarget = tb,
                            Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom
                        };

                        ToolTipService.SetToolTip(tb, tooltip);
                    }

                    if (tooltip is not null)
                    {
                        // The open, wait and close steps run on the dispatcher and the await
                        // resumes there, so IsOpen is set on the UI thread both times; closing
                        // comes 5000 ms after opening.
                        Application.Current.Dispatcher.InvokeAsync(async () =>
                        {
                            tooltip.IsOpen = true;
                            await Task.Delay(5000);
                            tooltip.IsOpen = false;
                        });
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
        }
    }
}
