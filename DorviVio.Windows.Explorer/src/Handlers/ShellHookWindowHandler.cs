/*
 * Creates a hidden WPF-hosted native window, registers it with the shell to receive shell hook
 * notifications, and turns those notifications into events. The constructor registers the
 * "SHELLHOOK" message, builds the window, attaches WndProc and then registers the window, in that
 * order. WndProc raises WindowCreated or WindowDestroyed for the affected handle, then runs any
 * per-handle destroy callback. The finalizer deregisters the window only if registration
 * succeeded.
 */
using DorviVio.Windows.FileActivity;
using GalsaRio.Common;
using GalsaRio.Common.Helpers;
using GalsaRio.Common.Wpf;
using GalsaRio.Common.WinApi;
using GalsaRio.Log;
using Microsoft.Office.Core;
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using static GalsaRio.Common.WinApi.User32;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class ShellHookWindowHandler
    {
        private readonly int msgNotify;
        /// <summary>
        /// Holds one callback per window handle; adding a handle again replaces its earlier
        /// callback.
        /// </summary>
        private Dictionary<nint, Action<nint>> windowDestroyedHandlers = new Dictionary<nint, Action<nint>>();

        public HwndSource Window { get; private set; }
        public event Action<nint> WindowCreated;
        public event Action<nint> WindowDestroyed;

        private bool isShellHookInstalled;

        public void AddWindowDestroyedHandler(nint hWnd, Action<nint> windowDestroyedHandler)
        {
            windowDestroyedHandlers[hWnd] = windowDestroyedHandler;
        }

        public void RemoveWindowDestroyedHandler(nint hWnd)
        {
            // Handles that were never added are ignored.
            if (windowDestroyedHandlers.ContainsKey(hWnd))
            {
                windowDestroyedHandlers.Remove(hWnd);
            }
        }

        public ShellHookWindowHandler(string windowName)
        {
            // A result of zero means registration failed, so the constructor throws before any
            // window is created.
            this.msgNotify = ShellHookWindow.RegisterWindowMessage("SHELLHOOK");

            if (this.msgNotify == 0)
            {
                throw new ArgumentException("Error registering window message!");
            }

            HwndSourceParameters parameters = new HwndSourceParameters(windowName);
            parameters.WindowStyle -= 0x10000000; //WS_VISIBLE
            parameters.ExtendedWindowStyle |= 0x20; //WS_EX_TRANSPARENT

            Window = new HwndSource(parameters);
            Window.AddHook(new HwndSourceHook(this.WndProc));

            // A failed registration is stored rather than thrown, so no notifications arrive and
            // the finalizer skips deregistration.
            this.isShellHookInstalled = ShellHookWindow.RegisterShellHookWindow(Window.Handle);
        }

        ~ShellHookWindowHandler()
        {
            try
            {
                if (this.isShellHookInstalled)
                {
                    ShellHookWindow.DeregisterShellHookWindow(Window.Handle);
                }
                this.isShellHookInstalled = false;
            }
            catch
            {

            }
        }

        public nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            try
            {
                if (msg == msgNotify)
                {
                    // wParam carries the shell event code and lParam the affected window's handle;
                    // other event codes are ignored.
                    switch ((ShellHookWindow.ShellEvents)(int)wParam)
                    {
                        case ShellHookWindow.ShellEvents.HSHELL_WINDOWCREATED:
                            WindowCreated?.Invoke(lParam);
                            break;
                        case ShellHookWindow.ShellEvents.HSHELL_WINDOWDESTROYED:
                            WindowDestroyed?.Invoke(lParam);
                            // The general event fires first, then the per-handle callback, whose
                            // entry stays in the dictionary until RemoveWindowDestroyedHandler is
                            // called.
                            if (windowDestroyedHandlers.ContainsKey(lParam))
                            {
                                windowDestroyedHandlers[lParam]?.Invoke(lParam);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from subscribers are logged and swallowed; handled stays false and
                // zero is returned.
                Logger.Error(ex);
            }

            return IntPtr.Zero;
        }
    }
}
