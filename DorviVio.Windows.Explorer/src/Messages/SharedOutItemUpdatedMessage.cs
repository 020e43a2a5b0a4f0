/*
 * Empty message whose type alone is the signal that a shared-out item was updated.
 */
namespace DorviVio.Windows.Explorer.Messages
{
    public class SharedOutItemUpdatedMessage
    {
    }
}
