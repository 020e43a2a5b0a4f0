/*
 * Wires the settings window's panels to their state objects through Autofac. The controller
 * registers one shared state per panel, exposes the window as the view and its user-settings panel
 * as the password suppliers, then assigns each panel its state once the window is initialized.
 * Closing detaches the window from the about view model, and showing refreshes debug mode first.
 */
using Autofac;
using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.Windows;
using GalsaRio.Common.Wpf.Interfaces;
using System;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    public class SettingsWindowController : WindowController<SettingsWindow, SettingsWindowState>
    {
        public SettingsWindowController(ILifetimeScope resolver) : base(resolver)
        {

        }

        protected override void InitializeWindow()
        {
            base.InitializeWindow();

            // Runs after base initialization, since Window and ViewModel are read here.
            ViewModel.AboutVM.View = Window;
            Window.ucSyncStatus.DataContext = LifetimeScope.Resolve<SyncStatusUCState>();
            Window.ucBackupStatus.DataContext = LifetimeScope.Resolve<BackupStatusUCState>();
            Window.ucConflicts.DataContext = LifetimeScope.Resolve<ConflictsUCState>();
            Window.ucUserSettings.DataContext = LifetimeScope.Resolve<UserSettingsUCState>();
            Window.ucDebug.DataContext = LifetimeScope.Resolve<DebugUCState>();
        }

        protected override void CreateIocContainer(ContainerBuilder builder)
        {
            base.CreateIocContainer(builder);

            // SingleInstance makes every resolve from this container return one shared state, so
            // the panel and any other consumer see the same object.
            builder.RegisterType<SyncStatusUCState>().SingleInstance();
            builder.RegisterType<BackupStatusUCState>().SingleInstance();
            builder.RegisterType<ConflictsUCState>().SingleInstance();
            builder.RegisterType<UserSettingsUCState>().SingleInstance();
            builder.RegisterType<DebugUCState>().SingleInstance();

            // The lambda reads Window at resolve time, not at registration.
            builder.Register(c => Window).As<IView>();
            builder.Register(c => Window.ucUserSettings).As<IPasswordSupplier, IProxyPasswordSupplier>();
        }

        protected override void Window_Closed(object sender, EventArgs e)
        {
            // Cleared so the about view model keeps no reference to the closed window.
            ViewModel.AboutVM.View = null;
            base.Window_Closed(sender, e);
        }

        public void SetSelectedPage(SettingsWindowPage selectedPage)
        {
            if(ViewModel.SelectedPage != selectedPage)
            {
                ViewModel.SelectedPage = selectedPage;
            }
        }

        public override void ShowWindow()
        {
            // Refreshed before showing so the window opens with the current debug mode.
            ViewModel.RefreshDebugMode();
            base.ShowWindow();
        }
    }
}
