using System;
using System.Runtime.InteropServices;

namespace DorviVio.Windows.Common.WinApi
{
    /// <summary>
    /// Shell links and Quick Access entries for a folder, through the Windows shell's scripting
    /// objects.
    /// </summary>
    public static class ShortcutApi
    {
        /// <summary>
        /// Quick Access (the "Frequent places" virtual folder).
        /// </summary>
        private const string QUICK_ACCESS = "shell:::{679f85cb-0220-4080-b29b-5540cc05aab6}";

        /// <summary>
        /// Writes a .lnk at shortcutPath that opens targetPath and shows the first icon of iconFile.
        /// </summary>
        public static void CreateShortcut(string shortcutName, string shortcutPath, string targetPath, string iconFile)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            try
            {
                dynamic shortcut = shell.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;
                shortcut.Description = shortcutName;
                shortcut.IconLocation = iconFile + ",0";
                shortcut.Save();
            }
            finally
            {
                Marshal.FinalReleaseComObject(shell);
            }
        }

        public static bool CheckExistQuickAccess(string folderPath)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
            try
            {
                foreach (dynamic item in shell.Namespace(QUICK_ACCESS).Items())
                {
                    if (string.Equals((string)item.Path, folderPath, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
            finally
            {
                Marshal.FinalReleaseComObject(shell);
            }
        }

        /// <summary>
        /// Pins the folder to Quick Access; the shell shows it under the folder's own name.
        /// </summary>
        public static void CreateQuickAccess(string folderPath, string name)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
            try
            {
                shell.Namespace(folderPath).Self.InvokeVerb("pintohome");
            }
            finally
            {
                Marshal.FinalReleaseComObject(shell);
            }
        }
    }
}
