/*
 * Message for a FilesConflict; IsExists is true for any change except None.
 */
namespace DorviVio.Windows.LocalStore.Messaging
{
    public class ConflictFileMessage : DbItemMessage<FilesConflict>
    {
        public bool IsExists => Change != DbItemChange.None;
    }
}
