using System.Configuration;

namespace DorviVio.Windows.Common.Wpf.Configuration
{
    /// <summary>
    /// Defines a theme settings in the .config file.
    /// </summary>
    public class ThemeElement : ConfigurationElement
    {
        /// <summary>
        /// All four attributes are marked as keys, although the collection keys on Name alone.
        /// </summary>
        [ConfigurationProperty("Name", IsRequired = true, IsKey = true, DefaultValue = "")]
        public string Name
        {
            get => (string)this["Name"];
            set => this["Name"] = value;
        }

        [ConfigurationProperty("Primary", IsRequired = true, IsKey = true, DefaultValue = "")]
        public string Primary
        {
            get => (string)this["Primary"];
            set => this["Primary"] = value;
        }

        [ConfigurationProperty("Secondary", IsRequired = true, IsKey = true, DefaultValue = "")]
        public string Secondary
        {
            get => (string)this["Secondary"];
            set => this["Secondary"] = value;
        }

        [ConfigurationProperty("HotTrack", IsRequired = true, IsKey = true, DefaultValue = "")]
        public string HotTrack
        {
            get => (string)this["HotTrack"];
            set => this["HotTrack"] = value;
        }
    }
}
