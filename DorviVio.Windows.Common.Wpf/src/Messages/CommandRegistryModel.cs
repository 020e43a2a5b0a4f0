namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// A policy command for the desktop shell that a policy update may carry
    /// (PolicySettingsUpdatedMessage.CommandRegistryModel); IsCommandForPC marks the ones meant
    /// for PCs.
    /// </summary>
    public class CommandRegistryModel
    {
        public string Name { get; set; }

        public bool IsCommandForPC { get; set; }
    }
}
