using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Autofac;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Interfaces;
using GalsaRio.Common.Messages;
using Microsoft.Toolkit.Uwp.Notifications;
using Xunit;

namespace GalsaRio.Common.Uwp.Notifications.Tests
{
    public class NotificationServiceTests
    {
        private readonly Messenger _messenger = new Messenger();
        private readonly List<NotificationActionMessage> _sent = new List<NotificationActionMessage>();

        public NotificationServiceTests()
        {
            _messenger.Register<NotificationActionMessage>(this, _sent.Add);
        }

        /// <summary>Delivers a toast activation with the given argument, as the toolkit does.</summary>
        private static void Activate(NotificationService service, string argument)
        {
            var type = typeof(ToastNotificationActivatedEventArgsCompat);
            var args = (ToastNotificationActivatedEventArgsCompat)FormatterServices.GetUninitializedObject(type);
            type.GetProperty(nameof(args.Argument)).SetValue(args, argument);
            typeof(NotificationService)
                .GetMethod("ToastNotificationManagerCompat_OnActivated", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(service, new object[] { args });
        }

        [Fact]
        public void Activation_WithAction_SendsMessageCarryingEveryArgument()
        {
            Activate(new NotificationService(_messenger), "action=open&id=5");

            var message = Assert.Single(_sent);
            Assert.Equal("open", message.Action);
            Assert.Equal(new Dictionary<string, string> { ["action"] = "open", ["id"] = "5" }, message.Parameters);
        }

        [Theory]
        [InlineData("")]
        [InlineData("id=5")]
        public void Activation_WithoutAction_SendsNothing(string argument)
        {
            Activate(new NotificationService(_messenger), argument);

            Assert.Empty(_sent);
        }

        [Fact]
        public void Module_RegistersOneNotificationService()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(_messenger).As<IMessenger>();
            builder.RegisterModule<NotificationsModule>();
            using (var container = builder.Build())
            {
                var service = container.Resolve<INotificationService>();
                Assert.IsType<NotificationService>(service);
                Assert.Same(service, container.Resolve<INotificationService>());
            }
        }
    }
}
