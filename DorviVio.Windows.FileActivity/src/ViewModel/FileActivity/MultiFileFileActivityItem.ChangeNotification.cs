using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.PostSharp.Aspects;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    /// <summary>
    /// Inherits all state from FileActivityItem; the attributes add change notification for
    /// properties this type declares.
    /// </summary>
    [NotifyPropertyChanged]
    [RaiseProperyChanged]
    public partial class MultiFileFileActivityItem : FileActivityItem
    {

    }

}
