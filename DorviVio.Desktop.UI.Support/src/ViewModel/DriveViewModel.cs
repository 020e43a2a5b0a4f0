/*
 * Folder view model that also records which drive it stands for.
 */
namespace DorviVio.Desktop.UI.Support.ViewModel
{
    #region DriveViewModel
    public class DriveViewModel
        : FolderViewModel
    {
        public string DriveId { get; set; }
    } 
    #endregion
}
