using System;
using System.Runtime.InteropServices;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece holds the WM_COPYDATA calls that hand a string to the sync
    /// app's window. The command goes as wParam and the string as the COPYDATASTRUCT's lpData,
    /// which is how the app's window (ShellExMessageHandler.WndProc) reads them.
    /// </summary>
    public static partial class WinApiProvider
    {
        private const uint WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SendCopyDataMessage(IntPtr hWnd, uint Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Sends <paramref name="data"/> to the window with <paramref name="command"/> and returns
        /// the window's reply.
        /// </summary>
        public static IntPtr SendMessageIntPtr(IntPtr hWnd, uint command, int dwData, string data)
        {
            var cds = new COPYDATASTRUCT
            {
                dwData = (IntPtr)dwData,
                cbData = ((data ?? "").Length + 1) * 2,
                lpData = data
            };
            return SendCopyDataMessage(hWnd, WM_COPYDATA, (IntPtr)command, ref cds);
        }

        /// <summary>
        /// As <see cref="SendMessageIntPtr"/>; true when the window replies non-zero.
        /// </summary>
        public static bool SendMessageBool(IntPtr hWnd, uint command, int dwData, string data)
        {
            return SendMessageIntPtr(hWnd, command, dwData, data) != IntPtr.Zero;
        }
    }
}
