using System.Collections.Generic;
using DorviVio.Windows.Common.Config;

namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// Carries the refreshed user policy and storage settings to listeners.
    /// </summary>
    public class PolicySettingsUpdatedMessage
    {
        public UserSettings Settings { get; set; }
        public List<StorageSettings> Storages { get; set; }
    }
}
