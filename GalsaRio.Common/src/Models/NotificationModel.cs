/*
 * Plain data for a notification: title, content, type, action buttons and snooze intervals.
 * Actions and SnoozeIntervals start as empty lists, so adding to them needs no null check, while
 * each action's Parameters list starts null.
 */
using System;
using System.Collections.Generic;

namespace GalsaRio.Common.Models
{
    public class NotificationModel
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public List<NotificationActionModel> Actions { get; set; }  = new List<NotificationActionModel>();
        public string DefaultAction { get; set; }
        public List<int> SnoozeIntervals { get; set; }  = new List<int>();
        public bool IsShowDismiss {  get; set; }
        public NotificationType Type { get; set; }
    }
    public class NotificationActionModel
    {
        public string Action { get; set; }
        public string Title { get; set; }
        public string ImageUri { get; set; }
        public List<string> Parameters { get; set; }
    }
}
