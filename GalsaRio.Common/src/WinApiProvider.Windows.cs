using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece holds the user32 calls that read a window's title, tell
    /// whether a handle is still a window, find its process, and list the windows of a thread or
    /// the children of a window.
    /// </summary>
    public static partial class WinApiProvider
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, ref uint lpdwProcessId);

        [DllImport("user32.dll")]
        private static extern bool EnumThreadWindows(uint dwThreadId, EnumWindowsProc lpfn, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        /// <summary>
        /// The window's title; an empty string when it has none.
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            int length = GetWindowTextLength(hWnd);
            if (length <= 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(length + 1);
            GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        /// <summary>
        /// The top-level windows the thread owns.
        /// </summary>
        public static List<IntPtr> EnumThreadWindows(uint threadId)
        {
            var result = new List<IntPtr>();
            EnumThreadWindows(threadId, (hWnd, lParam) => { result.Add(hWnd); return true; }, IntPtr.Zero);
            return result;
        }

        /// <summary>
        /// The child windows of the window, at every depth.
        /// </summary>
        public static List<IntPtr> EnumChildWindows(IntPtr hWndParent)
        {
            var result = new List<IntPtr>();
            EnumChildWindows(hWndParent, (hWnd, lParam) => { result.Add(hWnd); return true; }, IntPtr.Zero);
            return result;
        }
    }
}
