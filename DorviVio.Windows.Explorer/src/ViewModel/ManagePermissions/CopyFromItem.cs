/*
 * Holds a drive's Guid, name and URL as bindable properties that raise change notifications
 * through attribute-based weaving.
 */
namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    using PostSharp.Patterns.Model;
    using PropertyChanged;
    using System;

    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class CopyFromItem
    {
        public Guid DriveId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
