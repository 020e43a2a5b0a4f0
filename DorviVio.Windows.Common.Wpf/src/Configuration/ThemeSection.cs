using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using DorviVio.Windows.Common.Wpf.Interfaces;

namespace DorviVio.Windows.Common.Wpf.Configuration
{
    public class ThemeSection : ConfigurationSection, IThemeConfig
    {
        Theme _defaultTheme;

        /// <summary>
        /// Falls back to an empty section when the "Theme" section is absent, so callers never
        /// receive null.
        /// </summary>
        public static IThemeConfig GetConfig()
        {
            return (IThemeConfig) ConfigurationManager.GetSection("Theme") ?? new ThemeSection();
        }

        /// <summary>
        /// Yields null when no theme matches DefaultThemeName, and the field is never assigned, so
        /// the list is rebuilt on each call.
        /// </summary>
        public Theme DefaultTheme=> _defaultTheme ?? Themes.FirstOrDefault(t => t.Name == DefaultThemeName);

        [ConfigurationProperty("DefaultTheme", IsRequired = false)]
        public string DefaultThemeName => System.Convert.ToString(this["DefaultTheme"]);

        /// <summary>
        /// Builds new Theme objects on every read, parsing every colour each time.
        /// </summary>
        public ReadOnlyCollection<Theme> Themes => new ReadOnlyCollection<Theme>(ThemesList.OfType<ThemeElement>().ToList().ConvertAll(t => new Theme(t.Name, t.Primary, t.Secondary, t.HotTrack )));

        [ConfigurationProperty("Themes")]
        [ConfigurationCollection(typeof(ThemeCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public ThemeCollection ThemesList => (ThemeCollection) this["Themes"];
    }
}
