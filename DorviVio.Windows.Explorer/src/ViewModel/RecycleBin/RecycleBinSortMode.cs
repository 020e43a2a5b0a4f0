using System.ComponentModel;
using DorviVio.Windows.Explorer.ViewModel.Main;

namespace DorviVio.Windows.Explorer.ViewModel.RecycleBin;

/// <summary>
/// Defines the active sort mode for the recycle bin, including the current sort direction.
/// </summary>
public sealed class RecycleBinSortMode : SortModeBase
{
    /// <summary>
    /// Gets or sets the sort mode type.
    /// </summary>
    public RecycleBinSortModeType Type { get; set; }
    /// <summary>
    /// Nullable, so a sort mode can also carry no direction at all.
    /// </summary>
    public override System.Nullable<ListSortDirection> SortDirection { get; set; }
    public RecycleBinSortMode()
    {
        // New instances list the most recently deleted items first.
        Type = RecycleBinSortModeType.ByDeletedOn;
        SortDirection = ListSortDirection.Descending;
    }
}
