using System;
using GalsaRio.Common.Config;

namespace DorviVio.Windows.Common.Config
{
    public partial class UserSettings
    {
        private static readonly Lazy<FileFiltersSettings> sFileFilters = new Lazy<FileFiltersSettings>(() => FileFiltersSettings.LoadFromFile(FileFiltersFile));

        /// <summary>
        /// File holding the user's file filters, in the settings folder.
        /// </summary>
        public static string FileFiltersFile => SettingsSerializer<Configuration>.ConfigPath + "FileFilters.xml";

        /// <summary>
        /// The user's file filters, read from FileFiltersFile on first use.
        /// </summary>
        public static FileFiltersSettings SettingsFileFiltersEx => sFileFilters.Value;
    }
}
