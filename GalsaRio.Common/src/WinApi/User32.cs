using System;
using System.Runtime.InteropServices;

namespace GalsaRio.Common.WinApi
{
    /// <summary>
    /// user32 calls for watching other programs' windows: the shell hook window and WinEvent hooks.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// A window registered with RegisterShellHookWindow receives the shell's HSHELL_ notices
        /// as the message registered under "SHELLHOOK".
        /// </summary>
        public static class ShellHookWindow
        {
            public enum ShellEvents : int
            {
                HSHELL_WINDOWCREATED = 1,
                HSHELL_WINDOWDESTROYED = 2,
            }

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int RegisterWindowMessage(string lpString);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool RegisterShellHookWindow(IntPtr hWnd);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool DeregisterShellHookWindow(IntPtr hWnd);
        }

        public const uint EVENT_OBJECT_NAMECHANGE = 0x800C;
        public const uint WINEVENT_OUTOFCONTEXT = 0x0000;
        public const int OBJID_WINDOW = 0;

        public delegate void WinEventDelegate(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventDelegate lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnhookWinEvent(IntPtr hWinEventHook);
    }
}
