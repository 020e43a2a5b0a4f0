using GalsaRio.Log;
using System;
using System.Collections.Generic;
using static GalsaRio.Common.WinApi.User32;

namespace DorviVio.Windows.Explorer.Handlers
{
    /// <summary>
    /// Tells of title changes of other programs' windows (EVENT_OBJECT_NAMECHANGE), to the handler
    /// added for that window. The hook is set when the handler is created: out of context, its
    /// notices arrive on the creating thread's message loop, so it must be created on the UI thread.
    /// </summary>
    public class WinEventHookHandler
    {
        private readonly object _lock = new object();
        private readonly Dictionary<IntPtr, Action<IntPtr>> windowRenamedHandlers = new Dictionary<IntPtr, Action<IntPtr>>();
        // Kept in a field so that the delegate handed to user32 is not collected.
        private readonly WinEventDelegate winEventProc;
        private IntPtr hook;

        public WinEventHookHandler()
        {
            winEventProc = WinEventProc;
            hook = SetWinEventHook(EVENT_OBJECT_NAMECHANGE, EVENT_OBJECT_NAMECHANGE, IntPtr.Zero, winEventProc, 0, 0, WINEVENT_OUTOFCONTEXT);

            if (hook == IntPtr.Zero)
            {
                Logger.Warn("WinEvent hook for window title changes not set");
            }
        }

        ~WinEventHookHandler()
        {
            try
            {
                if (hook != IntPtr.Zero)
                {
                    UnhookWinEvent(hook);
                }
                hook = IntPtr.Zero;
            }
            catch
            {

            }
        }

        public void AddWindowRenamedHandler(IntPtr hWnd, Action<IntPtr> windowRenamedHandler)
        {
            lock (_lock)
            {
                windowRenamedHandlers[hWnd] = windowRenamedHandler;
            }
        }

        public void RemoveWindowRenamedHandler(IntPtr hWnd)
        {
            lock (_lock)
            {
                windowRenamedHandlers.Remove(hWnd);
            }
        }

        private void WinEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            try
            {
                if (eventType != EVENT_OBJECT_NAMECHANGE || idObject != OBJID_WINDOW)
                {
                    return;
                }

                Action<IntPtr> handler;
                lock (_lock)
                {
                    windowRenamedHandlers.TryGetValue(hwnd, out handler);
                }

                handler?.Invoke(hwnd);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
