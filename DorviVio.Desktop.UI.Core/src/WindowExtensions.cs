/*
 * Window helpers that raise a window to the foreground from any thread and use reflection to check
 * for a disposed flag and for modal display.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Threading;

namespace DorviVio.Desktop.UI.Core
{
    public static class WindowExtensions
    {
        public static void BringToUser(this Window window)
        {
            // Calls from other threads re-enter this method synchronously on the window's
            // dispatcher, and any failure there is swallowed.
            if (!window.Dispatcher.CheckAccess())
            {
                try
                {
                    window.Dispatcher.Invoke(new Action<Window>(BringToUser), window);
                }
                catch
                {
                    // ignore
                }
            }
            else
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                // Making the window topmost briefly lifts it above other windows. The 100 ms sleep
                // blocks the UI thread before normal z-order is restored.
                window.Topmost = true;
                Thread.Sleep(100);
                window.Topmost = false;
            }
        }

        public static bool IsDisposed(this Window window)
        {
            // Returns false when the runtime type has no public IsDisposed property.
            PropertyInfo property = window.GetType().GetProperty("IsDisposed");
            return property != null && (bool)property.GetValue(window);
        }

        public static bool IsModal(this Window window)
        {
            return (bool)typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }
    }
}
