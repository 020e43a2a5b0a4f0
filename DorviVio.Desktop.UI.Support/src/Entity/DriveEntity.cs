/*
 * Identity of a drive; Id is the key for its tree, window and messages.
 */
namespace DorviVio.Desktop.UI.Support.Entity
{
    #region DriveEntity
    public class DriveEntity
    {
        public string Id { get; set; }
        public string Name { get; set; }
    } 
    #endregion
}
