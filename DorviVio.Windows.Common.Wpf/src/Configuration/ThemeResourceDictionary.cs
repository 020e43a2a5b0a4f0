using System.Windows;

namespace DorviVio.Windows.Common.Wpf.Configuration
{
    /// <summary>
    /// Publishes the default theme's colours under the Constants keys; when no theme matches, the
    /// keys stay unset.
    /// </summary>
    public class ThemeResourceDictionary : ResourceDictionary
    {
        public ThemeResourceDictionary()
        {
            var theme = ThemeSection.GetConfig().DefaultTheme;
            if (theme != null)
            {
                this[Constants.ThemePrimaryColor] = theme.Primary;
                this[Constants.ThemeSecondaryColor] = theme.Secondary;
                this[Constants.ThemeHotTrackColor] = theme.HotTrack;
            }
        }
    }
}
