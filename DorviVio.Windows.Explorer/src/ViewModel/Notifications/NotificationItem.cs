using DorviVio.Windows.Common.Messages;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;

namespace DorviVio.Windows.Explorer.ViewModel.Notifications
{
    /// <summary>
    /// PostSharp raises PropertyChanged for every property setter, so the screen refreshes when
    /// level, text, time or read state change without any hand-written notification code.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class NotificationItem
    {
        /// <summary>
        /// Level of this notification
        /// </summary>
        public NotificationLevel Level { get; set; }

        /// <summary>
        /// Notification message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// When was this notification announced
        /// </summary>
        public DateTime When { get; set; }

        /// <summary>
        /// Has this notification seen already
        /// </summary>
        public bool IsRead { get; set; }
    }
}
