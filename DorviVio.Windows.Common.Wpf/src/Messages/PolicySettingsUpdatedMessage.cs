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

        /// <summary>
        /// A shell policy command the update carries, if any.
        /// </summary>
        public CommandRegistryModel CommandRegistryModel { get; set; }
    }
}
