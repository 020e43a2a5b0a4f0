/*
 * Autofac module that registers the Explorer's SOAP handlers, services, handlers, window
 * controllers, windows, view states, generic commands, task and command types, and three named
 * timers. Types marked SingleInstance share one object per container, open generics are shared per
 * lifetime scope, and the rest are built anew on each resolve. Timer lambdas run when the timer is
 * first resolved, so WatchDogInterval and WatchDogResumeInterval take effect if set before then.
 * The common service timer is chained to a sync timer: when its callback finishes, it starts the
 * named SyncCommonServiceTimer.
 */
using Autofac;
using Autofac.Builder;
using System;
using System.Linq;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common;
using System.Reflection;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Common.Interfaces;
using GalsaRio.Common.Services;
using GalsaRio.Common.ActiveDirectory;
using DorviVio.Windows.Explorer.ViewModel.TaskbarIcon;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.ViewModel.UpdateNow;
using DorviVio.Windows.Explorer.ViewModel.Activation;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.Explorer.ViewModel.FileWatch;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.Explorer.Providers;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.CheckInFile;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Timers;

namespace DorviVio.Windows.Explorer
{
    public class ExplorerModule : Autofac.Module
    {
        /// <summary>
        /// Used as both the period and the initial delay of the watchdog timer; with the default,
        /// the first tick comes after 1 minute and then every minute.
        /// </summary>
        public TimeSpan WatchDogInterval { get; set; } = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Passed to the watchdog timer as SelfResumeInterval.
        /// </summary>
        public TimeSpan WatchDogResumeInterval { get; set; } = TimeSpan.FromMinutes(5);
        
        protected override void Load(ContainerBuilder builder)
        {

            builder.RegisterType<ADConnectionValidator>()
                .SingleInstance();
            builder.RegisterType<NetworkStatusService>()
                .SingleInstance();
            
            // Exposed only as IDbContextHelper, so resolving DbContextHelper by its own type is
            // not possible.
            builder.RegisterType<DbContextHelper>().As<IDbContextHelper>().SingleInstance();
            
            // Each SOAP handler is a single shared instance; SoapManager below selects only
            // constructors that take no ShareSoapHandler, and resolution fails if none remain.
            builder.RegisterType<UpdatesSoapHandler>().SingleInstance();
            builder.RegisterType<AdSoapHandler>().SingleInstance();
            builder.RegisterType<StorageSoapHandler>().SingleInstance();
            builder.RegisterType<ShareSoapHandler>().SingleInstance();
            builder.RegisterType<SearchSoapHandler>().SingleInstance();
            builder.RegisterType<HistorySoapHandler>().SingleInstance();
            builder.RegisterType<TrackChangesSoapHandler>().SingleInstance();
            builder.RegisterType<WorkflowsSoapHandler>().SingleInstance();
            builder.RegisterType<BackupsSoapHandler>().SingleInstance();
            //Resolve SoapManager must have a ShareSoapHandler instance, so exclude it from default ctor selection rule
            builder.RegisterType<SoapManager>().AsSelf().As<IApiVersionProvider>().SingleInstance()
                .FindConstructorsWith(type => type.GetConstructors().Where(c => c.GetParameters().All(p => !p.ParameterType.Equals(typeof(ShareSoapHandler)))).ToArray());

            builder.RegisterType<LoginStatusProvider>().As<ILoginStatusProvider>().SingleInstance();
            builder.RegisterType<TaskbarIconHandler>().SingleInstance();
            builder.RegisterType<TaskbarIconState>().SingleInstance();
            builder.RegisterType<ConflictFileHandler>().SingleInstance();
            // AsSelf plus the interface means both service types return the same singleton.
            builder.RegisterType<FileActivityHandler>().AsSelf().As<IFileActivityHandler>().SingleInstance();
            builder.RegisterType<NotificationsHandler>().AsSelf().SingleInstance();
            builder.RegisterType<OpenedFilesHandler>().AsSelf().As<IOpenedFilesHandler>().SingleInstance();
            builder.RegisterType<ShellExMessageHandler>().SingleInstance();
            builder.RegisterType<SystemPowerHandler>().SingleInstance();
            builder.RegisterType<StorageListHandler>().SingleInstance();
            // No lifetime is given, so each resolve builds a new helper.
            builder.RegisterType<UploadFileHelper>();
            builder.RegisterType<PreviewHelper>().SingleInstance();
            builder.RegisterType<LoadContentHelper>();
            // Each resolve gives a new WatchDogFileHandler, while WatchDogMonitor is shared.
            builder.RegisterType<WatchDogFileHandler>();
            builder.RegisterType<WatchDogMonitor>().SingleInstance();
            builder.RegisterType<FileActivityStoreService>().SingleInstance();

            builder.RegisterType<SettingsWindowController>().SingleInstance();
            builder.RegisterType<NotificationsWindowController>().SingleInstance();
            builder.RegisterType<MainWindowController>();
            builder.RegisterType<FileVersionsWindow>().SingleInstance();
            // One closed WindowController per type-argument pair per lifetime scope.
            builder.RegisterGeneric(typeof(WindowController<,>)).InstancePerLifetimeScope();

            #region register clipboard handler

            builder.RegisterType<ClipboardHandler>().SingleInstance();
            builder.RegisterType<DorviVio.Windows.Common.Wpf.ClipboardMonitor>().SingleInstance();
            builder.RegisterType<ShellHookWindowHandler>().SingleInstance();
            builder.RegisterType<WinEventHookHandler>().SingleInstance();

            #endregion

            #region register services

            builder.RegisterType<FilesCacheService>().SingleInstance();
            builder.RegisterType<SyncTraceHandler>().SingleInstance();
            // A single instance, so its messenger handlers are registered only once, when it is
            // first resolved.
            builder.RegisterType<UpdatesManagerService>().SingleInstance();

            #endregion

            #region regsiter update now window

            // The state and window are built per resolve, but the controller is a singleton, so a
            // parameter passed with Resolve reaches it only when it is first built.
            builder.RegisterType<UpdateNowWindowState>();
            builder.RegisterType<UpdateNowWindow>();
            builder.RegisterType<UpdateNowWindowController>().SingleInstance();

            #endregion

            #region register controllers

            // Dialog and window controllers here are built anew on each resolve.
            builder.RegisterType<CommonDialogController>();
            builder.RegisterType<MonitorActivityWindowController>();
            builder.RegisterType<FilesOverwriteDialogController>();
            builder.RegisterType<CheckInFileWindowController>();
            builder.RegisterType<FileVersionsWindowController>();
            builder.RegisterType<UploadNotificationDialogController>();

            #endregion
            
            #region register windows

            // Every window type here gets a fresh instance on each resolve.
            builder.RegisterType<MainWindow>();
            builder.RegisterType<ActivationWindow>();
            builder.RegisterType<TagDocumentsWindow>();
            builder.RegisterType<ManagePermissionsWindow>();
            builder.RegisterType<FileWatchWindow>();
            builder.RegisterType<ShareApprovalWorkflowWindow>();
            builder.RegisterType<ManageWorkflowsWindow>();
            builder.RegisterType<ReviewShareRequestsWindow>();
            builder.RegisterType<RejectShareWindow>();
            builder.RegisterType<CreateShareWindow>();
            builder.RegisterType<SettingsWindow>();
            builder.RegisterType<NotificationsWindow>();
            builder.RegisterType<MonitorActivityWindow>();
            builder.RegisterType<WorkflowTypeSelectDialog>();

            #endregion

            #region register future windows

            // These two windows are reused for the container's life instead of being rebuilt.
            builder.RegisterType<OAuthLoginWindow>().SingleInstance();
            builder.RegisterType<FileActivityWindow>().SingleInstance();
            builder.RegisterType<CheckInFileWindow>();
            builder.RegisterType<CommonDialog>();
            builder.RegisterType<FilesOverwriteDialog>();
            builder.RegisterType<UploadNotificationDialog>();
            #endregion

            #region register view states

            // View states are new per resolve, except AboutUCState, which is shared.
            builder.RegisterType<MainWindowState>();
            builder.RegisterType<MainWindowDebugState>();
            builder.RegisterType<AboutUCState>().SingleInstance();
            
            builder.RegisterType<ActivationWindowState>();
            builder.RegisterType<TagDocumentsWindowState>();
            builder.RegisterType<ManagePermissionsWindowState>();
            builder.RegisterType<FileWatchWindowState>();
            builder.RegisterType<ShareApprovalWorkflowWindowState>();
            builder.RegisterType<ManageWorkflowWindowState>();
            builder.RegisterType<ReviewShareRequestsWindowState>();
            builder.RegisterType<RejectShareWindowState>();
            builder.RegisterType<FileVersionsWindowState>();
            builder.RegisterType<SettingsWindowState>();
            builder.RegisterType<MonitorActivityWindowState>();
            builder.RegisterType<WorkflowTypeSelectDialogState>();

            builder.RegisterType<RecycleBinUCState>();
            builder.RegisterType<CheckInFileWindowState>();
            builder.RegisterType<FavouritesUCState>();
            builder.RegisterType<HistoryUCState>();
            builder.RegisterType<WatchesUCState>();
            builder.RegisterType<CheckedOutFilesUCState>();
            
            builder.RegisterType<CommonDialogState>();

            builder.RegisterType<SharedFilesUCState>();


            // One command per closed window type per lifetime scope.
            builder.RegisterGeneric(typeof(ShowWindowCommand<>))
                .InstancePerLifetimeScope();
            builder.RegisterGeneric(typeof(ShowModalWindowCommand<>))
                .InstancePerLifetimeScope();
            
            #endregion
                
            builder.RegisterType<FilesOverwriteDialogState>();
            builder.RegisterType<UploadNotificationDialogState>();
            
            builder.RegisterType<NotificationsWindowState>();

            builder.RegisterType<SharedFilesLoaderFactory>().SingleInstance();

            // Registered only under the external interfaces, not as their own types.
            builder.RegisterType<ApplicationInfoProvider>().As<DorviVio.Desktop.Core.Interface.IApplicationInfoProvider>();
            builder.RegisterType<CredentialsProvider>().As<DorviVio.Desktop.ApiClient.Interface.ICredentialsStore>();
            
            // Registers every type whose namespace starts with the AddToSyncTask namespace string,
            // which includes sub-namespaces such as SharedFiles; types with no namespace are
            // skipped by the ?? false.
            builder.RegisterTypes(ThisAssembly.GetTypes().Where(t => t.Namespace?.StartsWith(typeof(AddToSyncTask).Namespace) ?? false).ToArray());
            // Matches the command namespace exactly or any child namespace, since the prefix check
            // includes the trailing dot.
            builder.RegisterTypes(ThisAssembly.GetTypes().Where(t => typeof(Commands.CloseWindowCommand).Namespace.Equals(t.Namespace) || (t.Namespace?.StartsWith($"{typeof(Commands.CloseWindowCommand).Namespace}.") ?? false)).ToArray());
            
            // The watchdog timer runs WatchDogMonitor on WatchDogInterval and starts on its own;
            // it is also registered as plain ITimer, so it appears in any collection of ITimer.
            builder.Register(c =>
                    new DorviVio.Windows.Sync.Timers.Timer(WatchDogInterval,
                        typeof(WatchDogMonitor),
                        null,
                        c.Resolve<ILifetimeScope>())
                    {
                        Delay = WatchDogInterval,
                        SelfResumeInterval = WatchDogResumeInterval,
                        IsAutoStart = true,
                    })
                .As<ITimer>()
                .Named<ITimer>("WatchDogTimer")
                .SingleInstance();
            
            // common service timer
            builder.Register(c =>
                {
                    // The named sync timer is resolved when this timer is built, and resolving
                    // CommonServiceTimer fails if no ITimer has that name.
                    var scsTimer = c.ResolveNamed<ITimer>("SyncCommonServiceTimer");
                    // Runs CommonService with a 10-second interval, starts on its own, and does
                    // not restart itself.
                    var timer = new DorviVio.Windows.Sync.Timers.Timer(TimeSpan.FromSeconds(10), 
                        typeof(CommonService),
                        null,
                        c.Resolve<ILifetimeScope>())
                    {
                        IsAutoRestart = false,
                        IsAutoStart = true
                    };
                    // Each time the common service callback finishes, Start is called on the sync
                    // timer.
                    timer.CallbackFinished += (p) =>
                    {
                        //once common service finished first activity, start sync common service
                        scsTimer.Start();
                    };
                    return timer;
                })
                .As<ITimer>()
                .Named<ITimer>("CommonServiceTimer")
                .SingleInstance();
            
            // This is the last ITimer registration here, so under Autofac's last-wins rule a plain
            // Resolve<ITimer> returns this timer unless a later module overrides it.
            builder.Register(c =>
                    new DorviVio.Windows.Sync.Timers.Timer(0,
                        typeof(FileActivityStoreService),
                        c.Resolve<ILifetimeScope>())
                    {
                        IsAutoRestart = false,
                        IsAutoStart = true
                    }).As<ITimer>()
                .Named<ITimer>("FileActivityStoreServiceTimer")
                .SingleInstance();
        }

    }
}
