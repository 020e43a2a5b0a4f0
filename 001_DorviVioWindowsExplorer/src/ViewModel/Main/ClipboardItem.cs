using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Collections.ObjectModel;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    /// <summary>
    /// PostSharp raises PropertyChanged for each setter and for IsNotEmpty when its inputs change.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ClipboardItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by the setters below (nothing is woven); MainWindowState listens to it.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        private ClipboardMode mode;
        private bool isSystemClipboardHasData = false;
        private ObservableCollection<StorageItem> items = new ObservableCollection<StorageItem>();
        private ObservableCollection<SharedFileItem> sharedItems = new ObservableCollection<SharedFileItem>();

        public ClipboardMode Mode { get => mode; set { mode = value; OnPropertyChanged(nameof(Mode)); } }

        /// <summary>
        /// True when the system clipboard has data or either list has an entry; a null list counts
        /// as empty. Replacing a list raises change notice, but adding to it may not.
        /// </summary>
        public virtual bool IsNotEmpty => IsSystemClipboardHasData == true || ((Items?.Count ?? 0) > 0 || (SharedItems?.Count ?? 0) > 0);

        public bool IsSystemClipboardHasData { get => isSystemClipboardHasData; set { isSystemClipboardHasData = value; OnPropertyChanged(nameof(IsSystemClipboardHasData)); OnPropertyChanged(nameof(IsNotEmpty)); } }

        public ObservableCollection<StorageItem> Items { get => items; set { items = value; OnPropertyChanged(nameof(Items)); OnPropertyChanged(nameof(IsNotEmpty)); } }

        public ObservableCollection<SharedFileItem> SharedItems { get => sharedItems; set { sharedItems = value; OnPropertyChanged(nameof(SharedItems)); OnPropertyChanged(nameof(IsNotEmpty)); } }
    }
}
