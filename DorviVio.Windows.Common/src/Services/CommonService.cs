/*
 * Maintains the application's local root folder. A timer task recomputes the path from the
 * configured home folder and creates the directory when it is missing. On first use, or when the
 * path moves, it gives the folder the executable's icon and a shortcut or Quick Access entry.
 * Limits and the instance title are read from settings, and the first instance built is published
 * statically.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Enums;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.WinApi;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.WinApi;
using GalsaRio.Log;
using System;
using System.IO;

namespace DorviVio.Windows.Common.Services
{
    public class CommonService : ITimerTask
    {
        private IApplicationSettings _applicationSettings;

        public string RootPath { get; private set; }
        /// <summary>
        /// These initial values are always replaced by the settings' values in the constructor.
        /// </summary>
        public int FilesCountLimit { get; private set; } = 20000;
        public ulong MinFreeSpace { get; private set; } = 1073741824;
        public string InstanceTitle { get; private set; }

        public static CommonService Instance { get; private set; }

        public CommonService(IApplicationSettings applicationSettings)
        {
            // The first constructed instance is kept; later ones are built but not published.
            if (Instance == null)
            {
                Instance = this;
            }
            _applicationSettings = applicationSettings;

            FilesCountLimit = applicationSettings.FilesCountLimit;
            MinFreeSpace = applicationSettings.MinFreeSpace;

            InstanceTitle = applicationSettings.InstanceTitle;
        }

        /// <summary>
        /// This is the timer callback. Its parameter is ignored, and each tick re-derives RootPath.
        /// </summary>
        public void Process(object parameter)
        {
            RootPath = GenerateRootPath();
        }

        public string GenerateRootPath()
        {
            string esFolder = GetDorviVioFolder();
            // RootPath keeps a trailing backslash, while the icon and shortcut calls get the
            // folder without it.
            string newRoot = esFolder + "\\";

            var rootPathIsExist = Directory.Exists(newRoot);
            if (!rootPathIsExist)
            {
                Directory.CreateDirectory(newRoot);
            }

            // The comparison must happen before the assignment. RootPath starts null, so the first
            // call always counts as changed and customizes the folder. Later calls do so only if
            // the home folder moves or the directory had to be recreated.
            bool pathChanged = RootPath != newRoot;
            RootPath = newRoot;

            if (pathChanged || !rootPathIsExist)
            {
                string dllPath = _applicationSettings.ExecutableFullPath;
                SetFolderIcon(esFolder, dllPath);

                CreateShortcut(esFolder, dllPath);
            }

            return newRoot;
        }

        private string GetDorviVioFolder()
        {
            try
            {
                // If reading the configured home folder throws, the error is logged and the user
                // profile folder is used as the home instead.
                return Constants.GetDorviVioFolderForHome(SettingsBase<Configuration>.Instance.GetHomeFolder());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return Constants.GetDorviVioFolderForHome(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            }
        }

        private void SetFolderIcon(string esFolder, string dllPath, int iconIndex = 0)
        {
            var infoStruct = new WinApiProvider.LPSHFOLDERCUSTOMSETTINGS();
            infoStruct.dwMask = (uint)FolderSettingsMask.Icon;
            infoStruct.pszIconFile = dllPath;
            infoStruct.iIconIndex = iconIndex;

            uint FCSM_ALL = (uint)FolderCustomSettingsMask.Create | (uint)FolderCustomSettingsMask.ForceWrite;
            // The returned status is not inspected.
            var result = WinApiProvider.SHGetSetFolderCustomSettings(ref infoStruct, esFolder, FCSM_ALL);
        }

        private void CreateShortcut(string esFolder, string dllPath, int iconIndex = 0)
        {
            var shortcutName = InstanceTitle;
            // Major version exactly 7 gets a .lnk in the profile's Links folder, named after
            // InstanceTitle and created only when missing. Higher versions get a Quick Access
            // entry, and lower versions get nothing.
            if (Environment.OSVersion.Version.Major == 7)
            {
                var desktopQuickAccess = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    "Links", shortcutName + ".lnk");
                if (!File.Exists(desktopQuickAccess))
                {
                    ShortcutApi.CreateShortcut(shortcutName, desktopQuickAccess, esFolder, dllPath);
                }

            }
            else if (Environment.OSVersion.Version.Major > 7)
            {
                if (!ShortcutApi.CheckExistQuickAccess(esFolder))
                {
                    // The Quick Access entry is named after the folder's last path segment, not
                    // after InstanceTitle.
                    shortcutName = Path.GetFileName(esFolder);
                    ShortcutApi.CreateQuickAccess(esFolder, shortcutName);
                }
            }
        }
    }
}
