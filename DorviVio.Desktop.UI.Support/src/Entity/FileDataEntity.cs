/*
 * Leaf node of a sync trace tree, accepted by FolderDataEntity.Add.
 */
namespace DorviVio.Desktop.UI.Support.Entity
{
    #region FileDataEntity
    public class FileDataEntity 
        : SyncTraceDataEntity
    {

    } 
    #endregion
}
