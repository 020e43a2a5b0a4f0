using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    /// <summary>
    /// Empty holder whose added properties raise change notification through the attribute.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class StoragePreviewImage
    {
    }
}
