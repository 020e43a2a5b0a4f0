using System.Windows.Media;

namespace DorviVio.Windows.Common.Wpf.Configuration
{
    /// <summary>
    /// A named colour set; colour strings use WPF colour syntax such as "#01aeb9".
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Each access builds a new instance, so callers never share or mutate one Default.
        /// </summary>
        public static Theme Default => new Theme("Default", "#01aeb9", "#009ca6", "#e0ffff" );

        /// <summary>
        /// Theme name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Theme primary color.
        /// </summary>
        public Color Primary { get; }

        /// <summary>
        /// Theme secondary color.
        /// </summary>
        public Color Secondary { get; }

        /// <summary>
        /// Theme color when hot track a button and other controls.
        /// </summary>
        public Color HotTrack { get; }

        /// <summary>
        /// Leaves all three colours at default(Color), which is transparent black.
        /// </summary>
        internal Theme()
        {
            Name = "Default";
        }

        internal Theme(string name, string primary, string secondary, string hotTrack)
        {
            Name = name;
            // An invalid or empty colour string throws here, so one bad config entry breaks the
            // whole Themes list.
            Primary = (Color)ColorConverter.ConvertFromString(primary);
            Secondary = (Color)ColorConverter.ConvertFromString(secondary);
            HotTrack = (Color)ColorConverter.ConvertFromString(hotTrack);
        }
    }
}
