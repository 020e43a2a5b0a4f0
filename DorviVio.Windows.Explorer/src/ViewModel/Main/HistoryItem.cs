/*
 * Holds one history entry for data binding: its display name, path, selection and visibility
 * flags, and the FolderItem it refers to. No code in the class raises change events; notification
 * comes from the attribute-driven weaving.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    /// <summary>
    /// Setters stay plain assignments, because these weavers inject the PropertyChanged raising.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class HistoryItem
    {
        private bool isSelected;
        private bool isVisible;

        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                this.isVisible = value;
            }
        }

        public FolderItem FolderItem { get; set; }
    }
}
