/*
 * Holds window layout settings in an unencrypted "UiSettings.configuration" file through
 * SettingsBase. The constructor creates MainUiSettings, so a fresh instance has one.
 */
using GalsaRio.Common.Config;

namespace DorviVio.Windows.Common.Config
{
    [SerializerSettings("UiSettings.configuration", IsEncrypted = false)]
    public class UiSettings : SettingsBase<UiSettings>
    {
        public static readonly int CURRENT_VERSION = 0;
        public static int WAS_UPGRADE_FROM_VERSION = int.MaxValue;

		public int Version { get; set; }

        public MainWindowUiSettings MainUiSettings { get; set; }

        public UiSettings()
        {
            MainUiSettings = new MainWindowUiSettings();
        }
    }
}
