using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece reads the folder a symbolic link or junction points to.
    /// </summary>
    public static partial class WinApiProvider
    {
        private const uint FILE_READ_EA = 0x0008;
        private const uint FILE_SHARE_READ_WRITE_DELETE = 0x00000007;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetFinalPathNameByHandle(SafeFileHandle hFile, StringBuilder lpszFilePath, uint cchFilePath, uint dwFlags);

        /// <summary>
        /// The final path of the link's target (without the \\?\ prefix), or null when the link
        /// can't be opened or resolved.
        /// </summary>
        public static string GetSymbolicLinkTarget(string linkPath)
        {
            using (var handle = CreateFile(linkPath, FILE_READ_EA, FILE_SHARE_READ_WRITE_DELETE, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_BACKUP_SEMANTICS, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                {
                    return null;
                }

                var path = new StringBuilder(1024);
                var length = GetFinalPathNameByHandle(handle, path, (uint)path.Capacity, 0);
                if (length == 0 || length >= path.Capacity)
                {
                    return null;
                }

                var target = path.ToString();
                if (target.StartsWith(@"\\?\UNC\"))
                {
                    return @"\\" + target.Substring(8);
                }

                return target.StartsWith(@"\\?\") ? target.Substring(4) : target;
            }
        }
    }
}
