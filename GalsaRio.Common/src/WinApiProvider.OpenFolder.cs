using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece opens an Explorer window on a folder with some of its files
    /// selected (SHOpenFolderAndSelectItems).
    /// </summary>
    public static partial class WinApiProvider
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ILCreateFromPath(string pszPath);

        [DllImport("shell32.dll")]
        private static extern void ILFree(IntPtr pidl);

        [DllImport("shell32.dll")]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, IntPtr[] apidl, uint dwFlags);

        /// <summary>
        /// Opens folderPath in Explorer and selects the given files of it; files that do not
        /// resolve are left out. Returns false when the folder itself does not resolve or the
        /// shell refuses.
        /// </summary>
        public static bool OpenFolderAndSelectFiles(string folderPath, string[] files)
        {
            var folder = ILCreateFromPath(folderPath);
            if (folder == IntPtr.Zero)
            {
                return false;
            }

            var items = new List<IntPtr>();
            try
            {
                foreach (var file in files ?? new string[0])
                {
                    var item = ILCreateFromPath(file);
                    if (item != IntPtr.Zero)
                    {
                        items.Add(item);
                    }
                }

                return SHOpenFolderAndSelectItems(folder, (uint)items.Count, items.ToArray(), 0) == 0;
            }
            finally
            {
                items.ForEach(ILFree);
                ILFree(folder);
            }
        }
    }
}
