using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GalsaRio.Common
{
    /// <summary>
    /// Windows API calls; this piece holds the shell calls that name the program a file type
    /// opens with: its executable, its friendly name and the friendly name of the document type.
    /// </summary>
    public static partial class WinApiProvider
    {
        private const uint ASSOCF_NONE = 0;
        private const int ASSOCSTR_FRIENDLYDOCNAME = 3;
        private const int ASSOCSTR_FRIENDLYAPPNAME = 4;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindExecutable(string lpFile, string lpDirectory, StringBuilder lpResult);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern uint AssocQueryString(uint flags, int str, string pszAssoc, string pszExtra, StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// The executable that opens the file; an empty string when none is registered (the call
        /// returns a value of 32 or less on failure).
        /// </summary>
        public static string FindExecutable(string file, string directory)
        {
            var sb = new StringBuilder(1024);
            IntPtr res = FindExecutable(file, directory, sb);
            return res.ToInt64() > 32 ? sb.ToString() : string.Empty;
        }

        /// <summary>
        /// The friendly name of the program that opens the extension (".docx" gives e.g. "Word").
        /// </summary>
        public static string GetAssocAppName(string extension)
        {
            return AssocQuery(ASSOCSTR_FRIENDLYAPPNAME, extension);
        }

        /// <summary>
        /// The friendly name of the document type of the extension.
        /// </summary>
        public static string GetAssocDocName(string extension)
        {
            return AssocQuery(ASSOCSTR_FRIENDLYDOCNAME, extension);
        }

        private static string AssocQuery(int str, string extension)
        {
            uint length = 0;
            // The first call only asks for the length (S_FALSE, 1); anything else means no association.
            if (AssocQueryString(ASSOCF_NONE, str, extension, null, null, ref length) != 1 || length == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder((int)length);
            return AssocQueryString(ASSOCF_NONE, str, extension, null, sb, ref length) == 0 ? sb.ToString() : string.Empty;
        }
    }
}
