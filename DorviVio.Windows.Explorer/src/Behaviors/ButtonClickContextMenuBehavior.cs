/*
 * Makes a left-button release on an element open that element's own context menu just below it, so
 * an ordinary button can act as a drop-down. Setting IsEnabled to true subscribes the click
 * handler and setting it to false removes it. The handler checks the flag again before it opens
 * the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public class ButtonClickContextMenuBehavior
    {
        /// <summary>
        /// Defaults to false, so nothing is hooked until XAML sets it to true; each change of value
        /// runs OnIsEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(ButtonClickContextMenuBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            // The hard cast means the property can only be attached to a FrameworkElement; any
            // other DependencyObject throws InvalidCastException here.
            FrameworkElement frameworkElement = (FrameworkElement)dep;
            if ((bool)e.NewValue)
            {
                frameworkElement.PreviewMouseLeftButtonUp += FrameworkElement_MouseLeftButtonUp;
            }
            else
            {
                frameworkElement.PreviewMouseLeftButtonUp -= FrameworkElement_MouseLeftButtonUp;
            }
        }

        private static void FrameworkElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement != null && GetIsEnabled(frameworkElement))
            {
                if (frameworkElement.ContextMenu != null)
                {
                    // Placement mode and target are set again on every click, so the menu opens
                    // directly under this element and not at the mouse pointer.
                    frameworkElement.ContextMenu.Placement = PlacementMode.Bottom;
                    frameworkElement.ContextMenu.PlacementTarget = frameworkElement;
                    frameworkElement.ContextMenu.IsOpen = true;
                }
            }
        }
    }
}
