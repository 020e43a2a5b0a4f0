/*
 * Describes one configured module entry, keyed by its required Type attribute.
 */
using System.Configuration;

namespace DorviVio.Desktop.Core.Configuration
{
    public class ModuleElement : ConfigurationElement
    {
        [ConfigurationProperty("Type", IsKey = true, IsRequired = true)]
        public string Type => (string) this["Type"];
    }
}
