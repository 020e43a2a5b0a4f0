using PostSharp.Patterns.Model;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    /// <summary>
    /// Empty holder; properties added here get change notification from the attribute.
    /// </summary>
    [NotifyPropertyChanged]
    public partial class RootItemSyncStatus
    {
    }
}
