using DorviVio.Windows.Common.Config;

namespace DorviVio.Windows.Common.Interfaces
{
    /// <summary>
    /// Every member is private and has no setter, so these values are only ever read through the
    /// private getters.
    /// </summary>
    public abstract class IConfigHelper
    {
        private Configuration Configuration { get; }
        private CommonSettings CommonSettings { get; }

        private DebugSettings DebugSettings => Configuration.Debug;
        private ProxySettings ProxySettings => CommonSettings.Proxy;
        private SyncStateSettings SyncStateSettings { get; }
        private UserSettings UserSettings => Configuration.UserSettings;
        private UiSettings UiSettings { get; }
        private MainWindowUiSettings MainWindowUiSettings => UiSettings.MainUiSettings;
    }
}
