using DorviVio.Windows.Common.Config;

namespace DorviVio.Windows.Common.Interfaces
{
    /// <summary>
    /// An implementer supplies the four settings objects; the other members read their parts
    /// from them.
    /// </summary>
    public abstract class IConfigHelper
    {
        public abstract Configuration Configuration { get; }
        public abstract CommonSettings CommonSettings { get; }

        public DebugSettings DebugSettings => Configuration.Debug;
        public ProxySettings ProxySettings => CommonSettings.Proxy;
        public abstract SyncStateSettings SyncStateSettings { get; }
        public UserSettings UserSettings => Configuration.UserSettings;
        public abstract UiSettings UiSettings { get; }
        public MainWindowUiSettings MainWindowUiSettings => UiSettings.MainUiSettings;
    }
}
