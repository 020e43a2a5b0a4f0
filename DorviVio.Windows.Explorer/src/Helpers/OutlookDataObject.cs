using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using IDataObject = System.Windows.IDataObject;

namespace DorviVio.Windows.Explorer.Helpers
{
    /// <summary>
    /// Reads virtual files dropped from a mail client: "FileGroupDescriptorW" gives their names
    /// (string[]) and "FileContents" their contents (MemoryStream[], in the same order). The
    /// contents of each file are asked of the OLE data object by index, which the managed
    /// IDataObject cannot do. Any other format is read from the wrapped data object.
    /// </summary>
    public class OutlookDataObject
    {
        private const string FileGroupDescriptorW = "FileGroupDescriptorW";
        private const string FileContents = "FileContents";

        /// <summary>
        /// Size of one FILEDESCRIPTORW: flags, clsid, size, point, attributes, three FILETIMEs, the
        /// size halves and 260 wide characters of name.
        /// </summary>
        private const int FileDescriptorSize = 4 + 16 + 8 + 8 + 4 + 8 + 8 + 8 + 4 + 4 + 520;
        private const int FileNameOffset = FileDescriptorSize - 520;

        private readonly IDataObject _data;

        public OutlookDataObject(IDataObject data)
        {
            _data = data;
        }

        public object GetData(string format)
        {
            if (format == FileGroupDescriptorW)
            {
                return GetFileNames();
            }

            if (format == FileContents)
            {
                var names = GetFileNames();
                var contents = new MemoryStream[names?.Length ?? 0];
                for (var i = 0; i < contents.Length; i++)
                {
                    contents[i] = GetFileContents(i);
                }

                return contents;
            }

            return _data.GetData(format);
        }

        private string[] GetFileNames()
        {
            var stream = _data.GetData(FileGroupDescriptorW) as MemoryStream;
            if (stream == null)
            {
                return null;
            }

            var bytes = stream.ToArray();
            var count = BitConverter.ToInt32(bytes, 0);
            var names = new string[count];
            for (var i = 0; i < count; i++)
            {
                var nameStart = 4 + i * FileDescriptorSize + FileNameOffset;
                var name = Encoding.Unicode.GetString(bytes, nameStart, 520);
                var end = name.IndexOf('\0');
                names[i] = end >= 0 ? name.Substring(0, end) : name;
            }

            return names;
        }

        private MemoryStream GetFileContents(int index)
        {
            var comData = _data as ComDataObject;
            if (comData == null)
            {
                return null;
            }

            var format = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat(FileContents).Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL
            };

            comData.GetData(ref format, out var medium);
            try
            {
                var result = new MemoryStream();
                if (medium.tymed == TYMED.TYMED_ISTREAM)
                {
                    var comStream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                    try
                    {
                        comStream.Stat(out var stat, 1);
                        var buffer = new byte[stat.cbSize];
                        comStream.Read(buffer, buffer.Length, IntPtr.Zero);
                        result.Write(buffer, 0, buffer.Length);
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(comStream);
                    }
                }
                else if (medium.tymed == TYMED.TYMED_HGLOBAL)
                {
                    var size = (int)GlobalSize(medium.unionmember);
                    var pointer = GlobalLock(medium.unionmember);
                    try
                    {
                        var buffer = new byte[size];
                        Marshal.Copy(pointer, buffer, 0, size);
                        result.Write(buffer, 0, size);
                    }
                    finally
                    {
                        GlobalUnlock(medium.unionmember);
                    }
                }

                result.Position = 0;
                return result;
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr hMem);
    }
}
