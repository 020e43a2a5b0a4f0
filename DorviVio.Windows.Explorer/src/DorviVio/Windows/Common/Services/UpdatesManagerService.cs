/*
 * Tracks the newest available update and decides when to show the update window, driven entirely
 * by messenger messages registered in the constructor. An UpdateAvailableMessage copies version,
 * URL and release notes into one shared UpdateInfo and then tries to show the window. A
 * CheckedForUpdateMessage records the check time and retunes the check timer's interval. A
 * download notification action runs UpdateNowCommand with that same UpdateInfo. The window is
 * shown at most once per notification interval, tracked by _lastNotificationShownAt.
 */
using System;
using Autofac;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Common.Messages;
using DorviVio.Windows.Explorer.Commands.Settings;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Update;
using DorviVio.Windows.Explorer.WindowControllers;
using System.Windows.Threading;
using DorviVio.Windows.FileActivity.Interfaces;
using System.Windows;
using DorviVio.Windows.Common;

namespace DorviVio.Windows.Common.Services
{
    public class UpdatesManagerService
    {
        public const string ACTION_DOWNLOAD_UPDATE = "downloadUpdate";

        public DateTime LastCheckForUpdateAt { get; private set; }

        /// <summary>
        /// Starting at MinValue lets the first available update pass the interval check in
        /// CheckAndShowUpdateNowWindow.
        /// </summary>
        private DateTime _lastNotificationShownAt = DateTime.MinValue;
        private ITimer _checkForUpdateTimer;
        private IApplication _application;
        private ILifetimeScope _resolver;
        private Dispatcher _dispatcher;
        private UpdateInfo _updateInfo;

        public UpdatesManagerService(IMessenger messenger, IApplication application, ILifetimeScope resolver, Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _resolver = resolver;
            _application = application;
            // The named timer is resolved once, and only its Interval is changed afterwards.
            _checkForUpdateTimer = resolver.ResolveNamed<ITimer>("CheckForUpdateTimer");
            
            messenger.Register<CheckedForUpdateMessage>(this, CheckedForUpdateMessageHandler);
            messenger.Register<UpdateAvailableMessage>(this, UpdateAvailableMessageHandler);
            messenger.Register<NotificationActionMessage>(this, NotificationActionMessageHandler);
        }

        private void CheckedForUpdateMessageHandler(CheckedForUpdateMessage obj)
        {
            LastCheckForUpdateAt = DateTime.Now;
            var curVersion = Constants.APP_VERSION;
            // With no known update both versions are equal, so the minor interval is chosen.
            _checkForUpdateTimer.Interval = GetUpdateNotificationInterval(curVersion, _updateInfo?.Version ?? curVersion);
        }
        
        private void UpdateAvailableMessageHandler(UpdateAvailableMessage message)
        {
            
            // The instance is created once and then overwritten in place, so any holder of the
            // earlier reference sees the new values.
            if (_updateInfo == null)
            {
                _updateInfo = new UpdateInfo();
            }
            _updateInfo.Version = message.Version;
            _updateInfo.UpdateUrl = message.UpdateUrl;
            _updateInfo.ReleaseNotes = message.ReleaseNotes;

            CheckAndShowUpdateNowWindow();
        }

        private void NotificationActionMessageHandler(NotificationActionMessage message)
        {
            // A download action that arrives before any update is known is ignored.
            if (ACTION_DOWNLOAD_UPDATE.Equals(message.Action) && _updateInfo != null)
            {
                _resolver.Resolve<UpdateNowCommand>().Execute(_updateInfo);
            }
        }

        /// <summary>
        /// Only Major is compared: 3.1 to 3.9 gives the minor interval, 3.9 to 4.0 the major one,
        /// and a lower new major also gives minor.
        /// </summary>
        public TimeSpan GetUpdateNotificationInterval(Version curVersion, Version newVersion)
        {
            if (newVersion.Major > curVersion.Major)
            {
                return Constants.UPDATE_MAJOR_INTERVAL;
            }
            else
            {
                return Constants.UPDATE_MINOR_INTERVAL;
            }
        }

        public void CheckAndShowUpdateNowWindow()
        {
            var curVersion = Constants.APP_VERSION;
            // The window is shown only when the interval for this version gap has passed since the
            // last showing.
            if (_updateInfo != null &&   
                DateTime.Now > _lastNotificationShownAt + GetUpdateNotificationInterval(curVersion, _updateInfo.Version))
            {
                // Window work is queued to the UI dispatcher, and the last-shown time is set
                // inside the queued action only after ShowWindow.
                _dispatcher.InvokeAsync(() =>
                {
                    var controller = _resolver.Resolve<UpdateNowWindowController>(new TypedParameter(typeof(UpdateInfo), _updateInfo));
                    var wnd = controller.CreateWindow();
                    // The window's owner is set to the main view's window so it stays tied to it.
                    _application.DispatchToView(v =>
                    {
                        wnd.Owner = v.Window;
                    });
                    controller.ShowWindow();
                    _lastNotificationShownAt = DateTime.Now;
                });
            }
        }
    }
}
