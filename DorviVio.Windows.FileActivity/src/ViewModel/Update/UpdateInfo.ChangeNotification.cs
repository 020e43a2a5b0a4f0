using PostSharp.Patterns.Model;
using System.Xml.Serialization;

namespace DorviVio.Windows.FileActivity.ViewModel.Update
{
    /// <summary>
    /// Empty for now; PostSharp supplies change notification for any properties added later.
    /// </summary>
    [NotifyPropertyChanged]
    public partial class UpdateInfo
    {
    }
}
