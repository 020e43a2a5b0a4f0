using System;
using System.Runtime.InteropServices;

namespace GalsaRio.Common.WinApi
{
    /// <summary>
    /// Tells the Windows shell (Explorer) that an item changed, so its views refresh.
    /// </summary>
    public static class ChangeNotify
    {
        /// <summary>
        /// The SHCNE_ events of SHChangeNotify.
        /// </summary>
        [Flags]
        public enum HChangeNotifyEventID : int
        {
            SHCNE_UPDATEDIR = 0x00001000,
        }

        /// <summary>
        /// The SHCNF_ flags of SHChangeNotify: how the items are given.
        /// </summary>
        [Flags]
        public enum HChangeNotifyFlags : uint
        {
            SHCNF_PATHW = 0x0005,
        }

        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify", CharSet = CharSet.Unicode)]
        private static extern void SHChangeNotifyNative(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, string dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Sends the notification; only the Windows shell listens for it, so elsewhere nothing is
        /// sent.
        /// </summary>
        public static void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, string dwItem1, IntPtr dwItem2)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            SHChangeNotifyNative(wEventId, uFlags, dwItem1, dwItem2);
        }
    }
}
