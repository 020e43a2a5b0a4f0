using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Messages;
using GalsaRio.Common.Wpf.Commands;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Explorer.ViewModel.Notifications
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class NotificationsWindowState
    {
        private IMessenger _messenger;
        private NotificationsHandler _notificationsHandler;
        private bool _isLoadingFiles;
        private ObservableCollection<NotificationItem> _notifications;
        private ICommand _clearAllCommand;

        /// <summary>
        /// IsLoading and IsNotLoading both derive from IsLoadingFiles, so the panel flags always
        /// agree.
        /// </summary>
        public bool IsLoading => IsLoadingFiles;

        public bool IsNotLoading => !IsLoadingFiles;

        public bool IsLoadingFiles
        {
            get
            {
                return _isLoadingFiles;
            }
            set
            {
                _isLoadingFiles = value;
            }
        }


        public ObservableCollection<NotificationItem> Notifications
        {
            get
            {
                return _notifications;
            }
            private set
            {
                _notifications = value;
            }
        }

        public ICommand ClearAllCommand  => _clearAllCommand;

        /// <summary>
        /// Async void means a failure in LoadNotifications is not returned to the caller.
        /// </summary>
        public async void Initialize()
        {
            await LoadNotifications();
        }

        public Task LoadNotifications()
        {
            // The notices the handler kept before this window was first made, newest first.
            foreach (var item in _notificationsHandler.Notifications)
            {
                Notifications.Add(item);
            }
            return Task.CompletedTask;
        }

        private void ClearAll()
        {
            Notifications.Clear();
            _notificationsHandler.ClearAll();
            // After clearing, the count is zero and Info is sent as the level, since no
            // notice remains to take a maximum from.
            _messenger.Send(new NotificationsStatusMessage(Notifications.Count, NotificationLevel.Info));        }

        public NotificationsWindowState(IMessenger messenger, NotificationsHandler notificationsHandler)
        {
            _messenger = messenger;
            _notificationsHandler = notificationsHandler;

            Notifications = new ObservableCollection<NotificationItem>();
            _clearAllCommand = new DelegateCommand(ClearAll);

            messenger.Register<NotificationMessage>(this, NotificationMessageHandler);
            notificationsHandler.NotificationsRemoved += NotificationsRemovedHandler;
            Initialize();
        }

        private void NotificationsRemovedHandler(IEnumerable<NotificationItem> removed)
        {
            // Notices that came by message are this window's own copies of the handler's items,
            // so they are matched by what they hold.
            foreach (var item in Notifications.Where(n => removed.Any(r => r.When == n.When && r.Level == n.Level && r.Message == n.Message)).ToList())
            {
                Notifications.Remove(item);
            }
        }

        private void NotificationMessageHandler(NotificationMessage message)
        {
            // A null message is ignored, and no status message is sent for it.
            if (message != null)
            {
                // Inserting at index 0 keeps the newest notice at the top of the panel.
                Notifications.Insert(0, new NotificationItem
                {
                    Level = message.Level,
                    Message = message.MessageText,
                    When = message.When
                });

                // Max runs only after an insert, so the list is never empty here and Max cannot
                // throw; the status carries the most severe level among all current notices, e.g.
                // levels Info and Error give Error.
                _messenger.Send(new NotificationsStatusMessage(Notifications.Count, Notifications.Max(n => n.Level)));
            }
        }
    }
}
