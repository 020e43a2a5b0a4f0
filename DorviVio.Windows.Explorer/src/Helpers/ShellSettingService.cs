using System.Collections.Generic;
using DorviVio.Windows.Common.Wpf.Messages;

namespace DorviVio.Windows.Explorer.Helpers
{
    /// <summary>
    /// Keeps the shell policy commands received with policy updates, one per name; a later
    /// command of the same name replaces the earlier one.
    /// </summary>
    public static class ShellSettingService
    {
        private static readonly object sLock = new object();
        private static readonly Dictionary<string, CommandRegistryModel> sPolicySettings = new Dictionary<string, CommandRegistryModel>();

        public static void AddPolicySetting(CommandRegistryModel model)
        {
            if (model == null)
            {
                return;
            }

            lock (sLock)
            {
                sPolicySettings[model.Name ?? string.Empty] = model;
            }
        }
    }
}
