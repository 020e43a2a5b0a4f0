using System.Collections.ObjectModel;
using DorviVio.Windows.Common.Wpf.Configuration;

namespace DorviVio.Windows.Common.Wpf.Interfaces
{
    /// <summary>
    /// Read access to configured themes and the selected default.
    /// </summary>
    public interface IThemeConfig
    {
        Theme DefaultTheme { get; }
        ReadOnlyCollection<Theme> Themes { get; }
    }
}
