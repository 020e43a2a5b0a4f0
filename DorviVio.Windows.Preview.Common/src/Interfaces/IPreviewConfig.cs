/*
 * Read-only list of configured browsers, which PreviewSection fills by copying its configuration
 * entries.
 */
namespace DorviVio.Windows.Preview.Common.Interfaces
{
    using System.Collections.ObjectModel;
    using DorviVio.Windows.Preview.Common.Configuration;

    public interface IPreviewConfig
    {
        ReadOnlyCollection<Browser> Browsers { get; }
    }
}
