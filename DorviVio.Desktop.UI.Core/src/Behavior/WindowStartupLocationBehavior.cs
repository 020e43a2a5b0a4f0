/*
 * Lets markup set a window's startup location through an attached property. WPF runs the change
 * callback whenever the value changes, and the callback copies the new value onto the target when
 * it is a Window. Any exception is logged through a logger resolved from the application's service
 * provider.
 */
using DorviVio.Desktop.Core.Interface;
using Microsoft.Extensions.Logging;
using System;
using System.Windows;

namespace DorviVio.Desktop.UI.Core.Behavior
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

        private static void OnWindowStartupLocationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Targets that are not windows are ignored. Because the default is Manual, setting
                // Manual on a fresh object raises no callback.
                if (obj is Window window)
                    window.WindowStartupLocation = ((WindowStartupLocation)e.NewValue);
            }
            catch (Exception ex)
            {
                var logger = ((IServicesProvider)Application.Current).GetService<ILogger<WindowStartupLocationBehavior>>();
                logger.LogError(ex, "");
            }
        }
    }
}
