using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.PostSharp.Aspects;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    /// <summary>
    /// Adds nothing to FileActivityItem; kept as a distinct type so code can tell multi-item
    /// activities apart by type.
    /// </summary>
    [NotifyPropertyChanged]
    [RaiseProperyChanged]
    public partial class MultiItemsFileActivityItem : FileActivityItem
    {

    }

}
