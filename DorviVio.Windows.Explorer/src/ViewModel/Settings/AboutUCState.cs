/*
 * Backs an About settings view. The constructor builds display strings for the app version, build
 * date, informational product version and TLS setting. It also resolves commands from an Autofac
 * scope and registers for messenger broadcasts that keep UpdateInfo and the TLS string current.
 * Change notification comes from the class attributes rather than hand-written setters. The build
 * date is shown only when the view fires LoadedCommand while both left modifier keys are held.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.Commands.Settings;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Update;
using DorviVio.Windows.Sync.Messages;
using GalsaRio;
using Telerik.Windows.Controls;
using PostSharp.Extensibility;
using System;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Autofac;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class AboutUCState
    {
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public Version Version => DorviVio.Windows.Common.Constants.APP_VERSION;
        public string VersionString { get; private set; }
        /// <summary>
        /// UpdateInfo starts with an empty Version (0.0), which is lower than any real app version.
        /// So this stays false until an UpdateAvailableMessage brings a newer version.
        /// </summary>
        public bool IsUpdatesAvailable => UpdateInfo?.Version > Version;
        public bool IsUpdateDownloading => UpdateInfo?.IsDownloading == true;
        public UpdateInfo UpdateInfo { get; set; }
        public string TlsVersionString { get; private set; }
        public string BuildDateString { get; private set; }
        public bool BuildDateVisible { get; private set; }
        public string ProductVersion { get; private set; }
        public bool ProductVersionVisible { get; private set; }
        public IView View { get; set; }
        public ICommand LoadedCommand { get; private set; }
        public ICommand ViewLogsCommand { get; private set; }
        public ICommand EmailLogsCommand { get; private set; }
        public ICommand UpdateNowCommand { get; private set; }

        [Log]
        private void Loaded(object parameter)
        {
            // This is evaluated each time the view fires LoadedCommand. Holding Left Shift and
            // Left Ctrl during load reveals the build date, and any other state hides it.
            BuildDateVisible = Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl);
        }


        public AboutUCState(ILifetimeScope container)
        {
            VersionString = Version.ToString(Version.Revision > 0 ? 4 : 3);
            BuildDateString = $"{BuildDate.BuildDateUtc.ToLocalTime():g}";
            ProductVersion = (Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyInformationalVersionAttribute))
                as AssemblyInformationalVersionAttribute)?.InformationalVersion;
            // When the attribute is absent, ProductVersion is null and the line stays hidden.
            ProductVersionVisible = !string.IsNullOrEmpty(ProductVersion);

            UpdateInfo = new UpdateInfo
            {
                Version = new Version()
            };

            LoadedCommand = new DelegateCommand(Loaded);

            ViewLogsCommand = container.Resolve<OpenLocalFileLocationCommand>(
                new TypedParameter(typeof(IView), View));

            EmailLogsCommand = container.Resolve<EmailLogsCommand>(
                new TypedParameter(typeof(IView), View));

            UpdateNowCommand = container.Resolve<UpdateNowCommand>(
                new TypedParameter(typeof(AboutUCState), this));
            
            // The handler ignores its argument, so calling it once with null fills
            // TlsVersionString before any login result arrives.
            ShareLoginResultMessageHandler(null);
            Messenger.Default.Register<ShareLoginResultMessage>(this, ShareLoginResultMessageHandler);
            Messenger.Default.Register<UpdateAvailableMessage>(this, UpdateAvailableMessageHandler);
        }

        private void UpdateAvailableMessageHandler(UpdateAvailableMessage message)
        {
            // A different version makes any running download stale, so its task is asked to cancel
            // before the fields are overwritten. The task may be null.
            if (UpdateInfo.Version != message.Version)
            {
                UpdateInfo.UpdateTask?.RequestCancel();
            }
            UpdateInfo.Version = message.Version;
            UpdateInfo.UpdateUrl = message.UpdateUrl;
            UpdateInfo.ReleaseNotes = message.ReleaseNotes;
        }

        private void ShareLoginResultMessageHandler(ShareLoginResultMessage message)
        {
            // Only exact values match. A combined flag such as Tls | Tls12 falls through to
            // "Auto".
            if (ServicePointManager.SecurityProtocol == SecurityProtocolType.Tls12)
                TlsVersionString = "1.2";
            else if (ServicePointManager.SecurityProtocol == SecurityProtocolType.Tls)
                TlsVersionString = "1.0";
            else
                TlsVersionString = "Auto";
        }
    }
}
