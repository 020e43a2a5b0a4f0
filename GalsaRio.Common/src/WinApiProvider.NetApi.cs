using System;
using System.Runtime.InteropServices;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece holds the network management (netapi32) calls that tell
    /// whether the machine is joined to a domain.
    /// </summary>
    public static partial class WinApiProvider
    {
        public enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            NetSetupDomainName = 3
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetGetJoinInformation(string server, ref IntPtr domain, ref NetJoinStatus status);

        [DllImport("netapi32.dll", SetLastError = true)]
        public static extern int NetApiBufferFree(IntPtr buffer);
    }
}
