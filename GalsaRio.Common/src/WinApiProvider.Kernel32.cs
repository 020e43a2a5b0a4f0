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

        /// <summary>
        /// Moves or renames the file or folder; false (see the last Win32 error) when it can't.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveFile(string lpExistingFileName, string lpNewFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

        /// <summary>
        /// The bytes free for the caller on the disk holding the folder (which must exist); false
        /// when they can't be read.
        /// </summary>
        public static bool DriveFreeBytes(string folderName, out ulong freeBytes)
        {
            freeBytes = 0;
            if (string.IsNullOrEmpty(folderName))
            {
                return false;
            }
            if (!folderName.EndsWith("\\"))
            {
                folderName += "\\";
            }
            return GetDiskFreeSpaceEx(folderName, out freeBytes, out _, out _);
        }
    }
}
