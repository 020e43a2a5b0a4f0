/*
 * Collects notification messages from the messenger into a newest-first list and reports changes
 * through events. The constructor resolves an optional platform notification service and registers
 * for NotificationMessage. Each incoming message is shown through that service unless it is a
 * Success, is inserted at the front, and raises NotificationsAdded with just that one item.
 * ClearAll and MarkRead operate on the stored list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Autofac;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Interfaces;
using GalsaRio.Log;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class NotificationsHandler
    {
        private List<NotificationItem> _notifications = new List<NotificationItem>();
        public event Action<IEnumerable<NotificationItem>> NotificationsAdded;
        public event Action<IEnumerable<NotificationItem>> NotificationsRemoved;
        private IMessenger _messenger;
        private readonly INotificationService _notificationService;
        public bool IsNotificationSupported { get; private set; }
        public IEnumerable<NotificationItem> Notifications => _notifications;

        public NotificationsHandler(IMessenger messenger, ILifetimeScope resolver)
        {
            try
            {
                // If resolution fails, the error is logged, the service stays null and
                // IsNotificationSupported stays false; incoming messages are then stored without
                // being shown.
                _notificationService = resolver.Resolve<INotificationService>();
                IsNotificationSupported = _notificationService.IsNotificationSupported;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            _messenger = messenger;
            _messenger.Register<NotificationMessage>(this, NotificationMessageHandler);
        }
        public void MarkRead()
        {
            // Items are newest-first, so the loop stops at the first item already read and treats
            // everything after it as read too.
            foreach (var item in _notifications)
            {
                if (item.IsRead)
                {
                    return;
                }
                item.IsRead = true;
            }
        } 
        public void ClearAll()
        {
            // The list is copied before Clear so the event receives the removed items rather than
            // an empty list.
            var removed = new List<NotificationItem>(_notifications);
            _notifications.Clear();
            NotificationsRemoved?.Invoke(new ReadOnlyCollection<NotificationItem>(removed));
        }
        private void NotificationMessageHandler(NotificationMessage message)
        {
            if (message == null)
            {
                return;
            }
            if (message.Level != Common.Messages.NotificationLevel.Success)
            {
                if (_notificationService != null)
                {
                    _notificationService.ShowNotification(message.Message);
                }
            }
            _notifications.Insert(0, new NotificationItem { Level = message.Level, Message = message.Message.Content, When = message.When });
            // Because the new item sits at index 0, Take(1) sends only the message just added.
            NotificationsAdded?.Invoke(new ReadOnlyCollection<NotificationItem>(_notifications.Take(1).ToList()));
        }
    }
}
