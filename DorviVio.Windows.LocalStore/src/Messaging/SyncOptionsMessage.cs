/*
 * DbItemMessage carrying a SyncOptions row, adding no members of its own.
 */
namespace DorviVio.Windows.LocalStore.Messaging
{
    public class SyncOptionsMessage : DbItemMessage<SyncOptions>
    {
    }
}
