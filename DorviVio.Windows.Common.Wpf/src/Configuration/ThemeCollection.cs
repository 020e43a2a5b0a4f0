using System.Configuration;

namespace DorviVio.Windows.Common.Wpf.Configuration
{
    /// <summary>
    /// Theme entries in config, keyed by Name.
    /// </summary>
    [ConfigurationCollection(typeof(ThemeElement))]
    public class ThemeCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new ThemeElement();
        protected override object GetElementKey(ConfigurationElement element) => ((ThemeElement)element).Name;

        public ThemeElement this[int idx] => (ThemeElement) BaseGet(idx);
    }
}
