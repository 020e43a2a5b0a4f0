using System;
using System.Runtime.InteropServices;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece holds the user32 calls that find a top-level window by its
    /// title and post it a message.
    /// </summary>
    public static partial class WinApiProvider
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
    }
}
