/*
 * Makes a window's startup location settable as an attached property, for example from a style, by
 * copying each new value onto the Window's own WindowStartupLocation.
 */
using System.Windows;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public class WindowStartupLocationBehavior
    {
        public static readonly DependencyProperty WindowStartupLocationProperty =
            DependencyProperty.RegisterAttached("WindowStartupLocation", typeof(WindowStartupLocation),
                typeof(WindowStartupLocationBehavior), new FrameworkPropertyMetadata(WindowStartupLocation.Manual, OnWindowStartupLocationChanged));

        public static WindowStartupLocation GetWindowStartupLocation(DependencyObject obj)
        {
            return (WindowStartupLocation)obj.GetValue(WindowStartupLocationProperty);
        }

        public static void SetWindowStartupLocation(DependencyObject obj, WindowStartupLocation value)
        {
            obj.SetValue(WindowStartupLocationProperty, value);
        }

        /// <summary>
        /// Non-Window targets keep the value but are otherwise unaffected. Because the default is
        /// Manual and the callback fires only on a change, setting Manual on a window that has no
        /// other value here does nothing.
        /// </summary>
        private static void OnWindowStartupLocationChanged(DependencyObject obj,
                                                           DependencyPropertyChangedEventArgs e)
        {
            if (obj is Window window)
                window.WindowStartupLocation = (WindowStartupLocation)e.NewValue;
        }
    }
}
