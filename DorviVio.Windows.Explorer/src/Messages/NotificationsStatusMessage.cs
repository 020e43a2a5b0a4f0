/*
 * Message carrying a notification count and level; both stay settable after construction.
 */
using DorviVio.Windows.Common.Messages;

namespace DorviVio.Windows.Explorer.Messages
{
    public class NotificationsStatusMessage
    {
        public int Count { get; set; }
        public NotificationLevel Level { get; set; }
        public NotificationsStatusMessage(int count, NotificationLevel level)
        {
            Count = count;
            Level = level;
        }
    }
}
