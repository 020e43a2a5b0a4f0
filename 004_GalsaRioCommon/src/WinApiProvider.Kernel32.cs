using System.Runtime.InteropServices;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece holds the kernel32 file calls.
    /// </summary>
    public static partial class WinApiProvider
    {
        /// <summary>
        /// Deletes the file; false (see the last Win32 error) when it can't be deleted.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteFile(string lpFileName);
    }
}
