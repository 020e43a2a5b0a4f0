using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Messages;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The sync's connection check (006's CheckConnectionStatusTask, which SyncModule's timer queues)
    /// run by the activity queue while signed out, with AD in use on a PC off the domain (this
    /// machine is never joined): its error reaches the tray's ProcessExceptionMessageHandler. The
    /// tray's constructor makes the tray icon, which Mono can't, so the handler is registered here as
    /// that constructor registers it, on a tray whose notifications are supported.
    /// </summary>
    [Collection("Program")]
    public class SyncErrorTrayTests : IDisposable
    {
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public SyncErrorTrayTests(ProgramHost host)
        {
            // Signed out: the sign-in met a network error.
            SignInChecks(_server).On("share.asmx", "Login", Answer("Login", "<ResultCode>-93</ResultCode><ErrorMessage>Network error</ErrorMessage>"));
            var manager = host.Container.Resolve<SoapManager>();
            manager.ReInit(_server.BaseUrl, "jroe", "secret", false, false, new List<StorageInfo> { ProgramHost.Drive() }, "7.2");
            try { manager.Login(); } catch (Exception) { }
            _scope = ActivityQueue.Begin(host);
        }

        public void Dispose()
        {
            Configuration.Instance.UserSettings.IsUsingAD = false;
            _scope.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void The_connection_checks_not_joined_error_reaches_the_trays_alert()
        {
            var messenger = _scope.Resolve<IMessenger>();
            var alerts = new List<NotificationMessage>();
            messenger.Register<NotificationMessage>(this, alerts.Add);
            var notifications = (NotificationsHandler)FormatterServices.GetUninitializedObject(typeof(NotificationsHandler));
            typeof(NotificationsHandler).GetProperty(nameof(NotificationsHandler.IsNotificationSupported)).SetValue(notifications, true);
            var tray = (TaskbarIconHandler)FormatterServices.GetUninitializedObject(typeof(TaskbarIconHandler));
            typeof(TaskbarIconHandler).GetField("_messenger", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tray, messenger);
            typeof(TaskbarIconHandler).GetField("_notificationsHandler", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tray, notifications);
            var handler = typeof(TaskbarIconHandler).GetMethod("ProcessExceptionMessageHandler", BindingFlags.Instance | BindingFlags.NonPublic);
            messenger.Register<ProcessExceptionMessage>(tray, true, (Action<ProcessExceptionMessage>)handler.CreateDelegate(typeof(Action<ProcessExceptionMessage>), tray));
            Configuration.Instance.UserSettings.IsUsingAD = true;

            // Two runs of the timer's item, as the activity queue runs it: the second sends the error.
            for (int run = 0; run < 2; run++)
                _scope.Resolve<CheckConnectionStatusTask>(new TypedParameter(typeof(FileActivityItem), new FileActivityTimerItem(typeof(CheckConnectionStatusTask)))).ProcessMain();

            var alert = Assert.Single(alerts);
            Assert.Equal(NotificationLevel.Error, alert.Level);
            Assert.Equal("ShowSettings", alert.Message.DefaultAction);
        }
    }
}
