using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece makes NTFS junctions (folder mount points).
    /// </summary>
    public static partial class WinApiProvider
    {
        private const uint FSCTL_SET_REPARSE_POINT = 0x000900A4;
        private const uint IO_REPARSE_TAG_MOUNT_POINT = 0xA0000003;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;
        private const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;
        private const uint FILE_FLAG_OPEN_REPARSE_POINT = 0x00200000;
        private const string NonInterpretedPathPrefix = @"\??\";

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, byte[] lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

        /// <summary>
        /// Makes the folder junctionPoint a junction to the folder targetDir. An existing empty
        /// folder at junctionPoint is used when overwrite is set; false (see the last Win32 error)
        /// when the junction can't be made.
        /// </summary>
        public static bool CreateJunction(string junctionPoint, string targetDir, bool overwrite)
        {
            targetDir = Path.GetFullPath(targetDir);
            if (!Directory.Exists(targetDir))
            {
                return false;
            }

            if (Directory.Exists(junctionPoint))
            {
                if (!overwrite || Directory.GetFileSystemEntries(junctionPoint).Length > 0)
                {
                    return false;
                }
            }
            else
            {
                Directory.CreateDirectory(junctionPoint);
            }

            // REPARSE_DATA_BUFFER of a mount point: the substitute name (\??\ path) and an empty
            // print name, each ended by a null character.
            byte[] target = Encoding.Unicode.GetBytes(NonInterpretedPathPrefix + targetDir);
            int pathBufferLength = target.Length + 2 + 2;
            var buffer = new byte[8 + 8 + pathBufferLength];
            BitConverter.GetBytes(IO_REPARSE_TAG_MOUNT_POINT).CopyTo(buffer, 0);
            BitConverter.GetBytes((ushort)(8 + pathBufferLength)).CopyTo(buffer, 4);
            BitConverter.GetBytes((ushort)0).CopyTo(buffer, 8);                          // SubstituteNameOffset
            BitConverter.GetBytes((ushort)target.Length).CopyTo(buffer, 10);             // SubstituteNameLength
            BitConverter.GetBytes((ushort)(target.Length + 2)).CopyTo(buffer, 12);       // PrintNameOffset
            BitConverter.GetBytes((ushort)0).CopyTo(buffer, 14);                          // PrintNameLength
            target.CopyTo(buffer, 16);

            using (var handle = CreateFile(junctionPoint, GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_BACKUP_SEMANTICS | FILE_FLAG_OPEN_REPARSE_POINT, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                {
                    return false;
                }

                return DeviceIoControl(handle, FSCTL_SET_REPARSE_POINT, buffer, buffer.Length, IntPtr.Zero, 0, out _, IntPtr.Zero);
            }
        }
    }
}
