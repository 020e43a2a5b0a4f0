/*
 * View model for the settings window. It holds the selected page, exposed both as an enum and as
 * an integer index, plus flags for desktop sync, backup support, debug mode and a close trigger.
 * The constructor subscribes to policy-settings messages and also runs the handler once with the
 * current user settings. The flags therefore reflect the configuration without waiting for a
 * message. The handler reads the setting on a worker thread and applies the results through the
 * dispatcher. IsCanCancel looks at the window's sub-panels for unsaved edits and asks the user
 * before letting the window close.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class SettingsWindowState : ICancelableViewModel
    {
        public SettingsWindowPage SelectedPage { get; set; }
        /// <summary>
        /// Both accessors go through SelectedPage, so the index and the enum never disagree. The
        /// integer is cast directly, so index 2 becomes the enum member whose value is 2.
        /// </summary>
        public int SelectedPageIndex { get { return (int)SelectedPage; } set { SelectedPage = (SettingsWindowPage)value; } }
        public bool IsDesktopSyncEnabled { get; set; }
        public bool IsDebugMode { get; private set; } = false;
        public bool IsBackupSupported { get; private set; } = false;

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public AboutUCState AboutVM { get; private set; }

        public bool CloseTrigger { get; set; }

        private Dispatcher _dispatcher;
        private ShareSoapHandler _shareSoapHandler;

        public SettingsWindowState(IMessenger messenger, Dispatcher dispatcher, ShareSoapHandler shareSoapHandler, AboutUCState aboutVM)
        {
            _dispatcher = dispatcher;
            _shareSoapHandler = shareSoapHandler;

            this.AboutVM = aboutVM;

            RefreshDebugMode();

            messenger.Register<PolicySettingsUpdatedMessage>(this, (message) =>
            {
                PolicySettingsUpdatedMessageHandler(message);
            });
            // Initial run so the flags are populated from the current configuration at
            // construction.
            PolicySettingsUpdatedMessageHandler(new PolicySettingsUpdatedMessage { Settings = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.UserSettings });
        }

        public void RefreshDebugMode()
        {
            // True only if both left Shift and left Ctrl are held at the moment this runs.
            this.IsDebugMode = Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl);
        }

        private async void PolicySettingsUpdatedMessageHandler(PolicySettingsUpdatedMessage message)
        {
            var isDesktopSyncEnabled = await Task.Run(() =>
            {
                if (message.Settings != null)
                {
                    return message.Settings.DesktopSync;
                }
                // With no settings in the message, desktop sync defaults to enabled.
                return true;
            });

            // Property writes happen on the dispatcher's thread. The backup flag is refreshed
            // together with every policy update.
            _dispatcher.Invoke(() =>
            {
                this.IsDesktopSyncEnabled = isDesktopSyncEnabled;
                this.IsBackupSupported = _shareSoapHandler.IsSupportBackups;
            });
        }

        public bool IsCanCancel()
        {
            var result = true;
            var settingsWindow = AboutVM.View as DorviVio.Windows.Explorer.Windows.SettingsWindow;
            // Any one of the four panels reporting changes triggers the confirmation prompt.
            if (((ConflictsUCState)settingsWindow.ucConflicts.DataContext).IsAnyFieldsChanged
                || ((SyncStatusUCState)settingsWindow.ucSyncStatus.DataContext).IsAnyFieldsChanged
                || ((UserSettingsUCState)settingsWindow.ucUserSettings.DataContext).IsAnyFieldsChanged
                || ((DebugUCState)settingsWindow.ucDebug.DataContext).IsAnyFieldsChanged)
            {
                // Yes allows closing and No keeps the window open. With no changes, the method
                // returns true without prompting.
                if (AboutVM.View.ShowMessageBox(LocaleStrings.Instance.WarningExitForm, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
