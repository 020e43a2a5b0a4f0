// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): its theme manager and the Windows8 theme and palette; they change no look here.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public class Windows8Theme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class Windows8Palette
    {
        public static Windows8Palette Palette { get; } = new Windows8Palette();

        public Color AccentColor { get; set; }
    }
}
