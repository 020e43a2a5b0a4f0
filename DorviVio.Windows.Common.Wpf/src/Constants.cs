namespace DorviVio.Windows.Common.Wpf
{
    /// <summary>
    /// Resource keys through which views reference the theme colours.
    /// </summary>
    public static class Constants
    {
        public const string ThemePrimaryColor = "ThemePrimaryColor";
        public const string ThemeSecondaryColor = "ThemeSecondaryColor";
        public const string ThemeHotTrackColor = "ThemeHotTrackColor";
    }
}
