/*
 * Wraps a notification with a level, a NotificationModel whose Type follows that level, a local
 * timestamp and an optional sender object. Both constructors build a fresh NotificationModel
 * instead of keeping the one passed in, and MessageText reads that model's Content, returning null
 * only if Message is later set to null.
 */
using GalsaRio.Common.Models;
using System;
using System.Linq;

namespace DorviVio.Windows.Common.Messages
{
    public class NotificationMessage
    {
        public NotificationLevel Level { get; set; }
        public string MessageText => Message?.Content;
        public NotificationModel Message { get; set; }
        public DateTime When { get; set; }
        public object Source { get; set; }

        public NotificationMessage(NotificationLevel level, string message)
        {
            Level = level;
            // Level maps to type as Error to Error, Warning to Warning, and any other level to
            // Info.
            Message = new NotificationModel
            {
                Content = message,
                Type = level == NotificationLevel.Error
                    ? NotificationType.Error
                    : level == NotificationLevel.Warning
                        ? NotificationType.Warning
                        : NotificationType.Info
            };
            When = DateTime.Now;
        }

        public NotificationMessage(NotificationLevel level, NotificationModel message)
        {
            Level = level;
            // The incoming Type is ignored and recomputed from level. SnoozeIntervals and Actions
            // are copied into new lists with ToList, so later edits to the caller's lists don't
            // show here, and both must be non-null or ToList throws.
            Message = new NotificationModel
            {
                Title = message.Title,
                Content = message.Content,
                Type = level == NotificationLevel.Error
                    ? NotificationType.Error
                    : level == NotificationLevel.Warning
                        ? NotificationType.Warning
                        : NotificationType.Info,
                DefaultAction = message.DefaultAction,
                IsShowDismiss = message.IsShowDismiss,
                SnoozeIntervals = message.SnoozeIntervals.ToList(),
                Actions = message.Actions.ToList(),
            };
            When = DateTime.Now;
        }
    }
}
