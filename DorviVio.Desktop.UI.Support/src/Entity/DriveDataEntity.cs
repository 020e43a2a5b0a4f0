/*
 * Root folder of one drive's sync trace tree, linked to its drive.
 */
namespace DorviVio.Desktop.UI.Support.Entity
{
    #region DriveDataEntity
    public class DriveDataEntity 
        : FolderDataEntity
    {
        public DriveEntity Drive { get; set; }
    } 
    #endregion
}
