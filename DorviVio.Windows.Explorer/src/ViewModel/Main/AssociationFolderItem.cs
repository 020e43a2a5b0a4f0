using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    /// <summary>
    /// A folder that decides itself whether its content is loaded from the backend or from the
    /// files cache when it is selected (SelectedFolderChangedExecute reads IsLoadFromBackend).
    /// </summary>
    public class AssociationFolderItem : FolderItem
    {
        public bool IsLoadFromBackend { get; set; }

        public AssociationFolderItem(string title) : base(title)
        {
        }
    }
}
