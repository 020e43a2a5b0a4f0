/*
 * Folder view model holding a parent link and its child view models.
 */
using System.Collections.Generic;

namespace DorviVio.Desktop.UI.Support.ViewModel
{
    #region FolderViewModel
    public class FolderViewModel
        : ItemViewModel
    {
        public FolderViewModel Parent { get; set; }

        public IEnumerable<ItemViewModel> Items { get; set; }
    } 
    #endregion
}
