/*
 * Holds what the clipboard carries: two lists of items, a flag for data on the system clipboard,
 * and a derived check for whether anything is held.
 */
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Collections.ObjectModel;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ClipboardItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Declared here because MainWindowState subscribes to it; the woven setters raise it.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ClipboardMode Mode { get; set; }

        /// <summary>
        /// True when the flag is set or either collection has entries; a null collection counts as
        /// zero, so Items null with two SharedItems still gives true.
        /// </summary>
        public virtual bool IsNotEmpty => IsSystemClipboardHasData == true || ((Items?.Count ?? 0) > 0 || (SharedItems?.Count ?? 0) > 0);

        /// <summary>
        /// Starts false, so a new instance reports empty until something sets this or adds items.
        /// </summary>
        public bool IsSystemClipboardHasData { get; set; } = false;

        public ObservableCollection<StorageItem> Items { get; set; } = new ObservableCollection<StorageItem>();

        public ObservableCollection<SharedFileItem> SharedItems { get; set; } = new ObservableCollection<SharedFileItem>();
    }
}
