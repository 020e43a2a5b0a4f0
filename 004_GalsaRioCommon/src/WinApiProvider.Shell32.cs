using System.Runtime.InteropServices;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece holds the shell32 call that reads and writes a folder's
    /// custom settings (desktop.ini).
    /// </summary>
    public static partial class WinApiProvider
    {
        /// <summary>
        /// SHFOLDERCUSTOMSETTINGS; dwSize is filled by <see cref="SHGetSetFolderCustomSettings"/>.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LPSHFOLDERCUSTOMSETTINGS
        {
            public uint dwSize;
            public uint dwMask;
            public System.IntPtr pvid;
            public string pszWebViewTemplate;
            public uint cchWebViewTemplate;
            public string pszWebViewTemplateVersion;
            public string pszInfoTip;
            public uint cchInfoTip;
            public System.IntPtr pclsid;
            public uint dwFlags;
            public string pszIconFile;
            public uint cchIconFile;
            public int iIconIndex;
            public string pszLogo;
            public uint cchLogo;
        }

        [DllImport("shell32.dll", EntryPoint = "SHGetSetFolderCustomSettings", CharSet = CharSet.Unicode)]
        private static extern uint SHGetSetFolderCustomSettingsNative(ref LPSHFOLDERCUSTOMSETTINGS pfcs, string pszPath, uint dwReadWrite);

        /// <summary>
        /// Returns the HRESULT, 0 on success.
        /// </summary>
        public static uint SHGetSetFolderCustomSettings(ref LPSHFOLDERCUSTOMSETTINGS pfcs, string pszPath, uint dwReadWrite)
        {
            pfcs.dwSize = (uint)Marshal.SizeOf(typeof(LPSHFOLDERCUSTOMSETTINGS));
            return SHGetSetFolderCustomSettingsNative(ref pfcs, pszPath, dwReadWrite);
        }
    }
}
