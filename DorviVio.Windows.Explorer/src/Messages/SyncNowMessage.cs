/*
 * Empty message whose type alone is the signal; it carries no data.
 */
namespace DorviVio.Windows.Explorer.Messages
{
    public class SyncNowMessage
    {

    }
}
