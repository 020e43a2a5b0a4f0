using System.Linq;
using Autofac;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using DorviVio.Windows.FileActivity.Tests;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The notifications window's view model as NotificationsWindowController makes it, beside the
    /// program's single NotificationsHandler (registered as ExplorerModule does).
    /// </summary>
    [Collection("Program")]
    public class NotificationTests
    {
        private readonly ProgramHost _host;

        public NotificationTests(ProgramHost host)
        {
            _host = host;
        }

        private ILifetimeScope Scope(IMessenger messenger) => _host.Container.BeginLifetimeScope(builder =>
        {
            builder.RegisterInstance(messenger);
            builder.RegisterType<NotificationsHandler>().AsSelf().SingleInstance();
            builder.RegisterType<NotificationsWindowState>();
        });

        [Fact]
        public void A_notice_sent_before_the_window_is_made_is_listed_and_clear_all_empties_the_handler()
        {
            var messenger = new Messenger();
            using (var scope = Scope(messenger))
            {
                var handler = scope.Resolve<NotificationsHandler>();
                messenger.Send(new NotificationMessage(NotificationLevel.Error, "Upload failed"));

                var state = scope.Resolve<NotificationsWindowState>();
                Assert.Equal(new[] { "Upload failed" }, state.Notifications.Select(n => n.Message));

                state.ClearAllCommand.Execute(null);

                Assert.Empty(state.Notifications);
                Assert.Empty(handler.Notifications);
            }
        }

        /// <summary>
        /// Notices cleared from the activity window (its clear command clears the handler's) leave
        /// the notifications window too.
        /// </summary>
        [Fact]
        public void Notices_cleared_from_the_activity_window_leave_the_notifications_window()
        {
            var messenger = new Messenger();
            using (var scope = Scope(messenger))
            {
                var handler = scope.Resolve<NotificationsHandler>();
                messenger.Send(new NotificationMessage(NotificationLevel.Error, "Upload failed"));
                var state = scope.Resolve<NotificationsWindowState>();
                messenger.Send(new NotificationMessage(NotificationLevel.Warning, "Disk almost full"));
                Assert.Equal(2, state.Notifications.Count);

                handler.ClearAll();

                Assert.Empty(state.Notifications);
            }
        }
    }
}
