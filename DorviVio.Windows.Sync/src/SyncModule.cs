/*
 * Autofac module that wires up the sync component. It scans this assembly for public task and
 * timer types and registers them, then registers the sync services with their lifetimes. It also
 * adds six timers, each built by a factory lambda from an interval, two type arguments and the
 * resolving lifetime scope. The interval properties are read inside those lambdas, so a value
 * counts only if it is set before its singleton timer is first resolved. Every timer is exposed as
 * ITimer, and four also carry a name for keyed lookup.
 */
using Autofac;
using DorviVio.Windows.Sync.Tasks.Backup;
using DorviVio.Windows.Sync.Timers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorviVio.Windows.Sync.Services;
namespace DorviVio.Windows.Sync
{
    public class SyncModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            List<Type> allTypes = new List<Type>();

            // StartsWith matches a prefix, so the Tasks namespace of MainSyncTask also takes in
            // its sub-namespaces such as Tasks.Remote and Tasks.Local.
            allTypes.AddRange(ThisAssembly.DefinedTypes.Where(t => t.IsPublic && t.Namespace.StartsWith(COMMON_TASKS_NAMESPACE)));
            allTypes.AddRange(ThisAssembly.DefinedTypes.Where(t => t.IsPublic && t.Namespace.StartsWith(REMOTE_TASKS_NAMESPACE)));
            allTypes.AddRange(ThisAssembly.DefinedTypes.Where(t => t.IsPublic && t.Namespace.StartsWith(LOCAL_TASKS_NAMESPACE)));
            allTypes.AddRange(ThisAssembly.DefinedTypes.Where(t => t.IsPublic && t.Namespace.StartsWith(TIMER_TASKS_NAMESPACE)));

            // RegisterTypes registers each scanned type as itself with Autofac's default
            // per-dependency lifetime, so every resolve creates a new instance.
            builder.RegisterTypes(allTypes.ToArray());

            builder.RegisterType<UploadQueueService>();

            // Registered as the status-provider interface and as itself with one shared instance,
            // so both lookups return the same watcher.
            builder.RegisterType<FileSystemWatcherService>()
                    .As<DorviVio.Windows.Sync.Interfaces.IFileSystemWatcherStatusProvider>()
                    .AsSelf()
                    .SingleInstance();

            builder.RegisterType<SyncCommonService>().SingleInstance();


            // Only the interface is exposed: with As<> and no AsSelf, SyncProgressService cannot
            // be resolved by its own type.
            builder.RegisterType<SyncProgressService>()
               .As<DorviVio.Windows.Sync.Interfaces.ISyncStatusProvider>()
               .SingleInstance();

            builder.RegisterType<SyncProvisionService>().SingleInstance();

            builder.RegisterType<LocalDbRepairService>();
            builder.RegisterType<LocalStore.Helpers.BackupDbService>().SingleInstance();
            builder.RegisterType<BackupService>().SingleInstance();
            builder.RegisterType<BackupTask>();

            #region Timers
            // SingleInstance makes each timer factory run once, on first resolve, passing in the
            // ILifetimeScope taken from the context. Since ITimer is registered six times,
            // resolving IEnumerable<ITimer> yields all six, while resolving one ITimer yields the
            // last registration, the backup timer.
            builder.Register(c =>
                    {
                        return new Windows.Sync.Timers.Timer(DefaultSyncInterval,
                            typeof(Timers.Tasks.MainSyncTimerTask),
                            typeof(Tasks.MainSyncTask),
                            c.Resolve<ILifetimeScope>())
                        {
                            Delay = TimeSpan.FromSeconds(50),
                        };
                    })
                    .As<DorviVio.Windows.Sync.Interfaces.ITimer>()
                    .Named<DorviVio.Windows.Sync.Interfaces.ITimer>("MainSyncTimer")
                    .SingleInstance();


            builder.Register(c =>
            {
                return new Windows.Sync.Timers.Timer(CheckForUpdateInterval,
                    typeof(Timers.FileActivityTimerTask),
                    typeof(Tasks.Service.CheckForUpdateTask),
                    c.Resolve<ILifetimeScope>())
                {
                    Delay = TimeSpan.FromSeconds(30),
                    IsAutoRestart = false,
                    IsAutoStart = true
                };
            })
            .As<DorviVio.Windows.Sync.Interfaces.ITimer>()
            .Named<DorviVio.Windows.Sync.Interfaces.ITimer>("CheckForUpdateTimer")
            .SingleInstance();

            // This timer and the connection-status timer have no name, so they can be reached only
            // through the collection of ITimer registrations.
            builder.Register(c =>
            {
                return new Windows.Sync.Timers.Timer(LocalDbMaintainInterval,
                    typeof(Timers.FileActivityTimerTask),
                    typeof(Tasks.Service.LocalDatabaseMaintainTask),
                    c.Resolve<ILifetimeScope>())
                {
                    Delay = TimeSpan.FromSeconds(60),
                    IsAutoRestart = false,
                    IsAutoStart = true
                };
            })
            .As<DorviVio.Windows.Sync.Interfaces.ITimer>()
            .SingleInstance();

            builder.Register(c =>
            {
                return new Windows.Sync.Timers.Timer(CheckConnectionStatusInterval,
                    typeof(Timers.FileActivityTimerTask),
                    typeof(Tasks.Service.CheckConnectionStatusTask),
                    c.Resolve<ILifetimeScope>())
                {
                    Delay = TimeSpan.FromSeconds(120),
                    IsAutoRestart = false,
                    IsAutoStart = true
                };
            })
            .As<DorviVio.Windows.Sync.Interfaces.ITimer>()
            .SingleInstance();

            // Unlike the others, this timer gets 0 as its interval argument, SyncCommonService as
            // its first type, null as its second, and no Delay.
            builder.Register(c =>
            {
                return new Windows.Sync.Timers.Timer(0,
                    typeof(DorviVio.Windows.Sync.Services.SyncCommonService),
                    null,
                    c.Resolve<ILifetimeScope>())
                {
                    IsAutoRestart = false
                };
            })
                .As<DorviVio.Windows.Sync.Interfaces.ITimer>()
                .Named<DorviVio.Windows.Sync.Interfaces.ITimer>("SyncCommonServiceTimer")
                .SingleInstance();

            // Only this timer sets IsAutoStart to false; its interval comes from the static
            // BackupInterval, read when the factory first runs.
            builder.Register(c =>
            {
                return new Windows.Sync.Timers.Timer(BackupInterval,
                    typeof(Timers.FileActivityTimerTask),
                    typeof(BackupTask),
                    c.Resolve<ILifetimeScope>())
                {
                    Delay = TimeSpan.FromSeconds(30),
                    IsAutoRestart = false,
                    IsAutoStart = false
                };
            })
                .As<DorviVio.Windows.Sync.Interfaces.ITimer>()
                .Named<DorviVio.Windows.Sync.Interfaces.ITimer>("BackupTimer")
                .SingleInstance();

            #endregion
        }

        /// <summary>
        /// Defaults: connection check every minute, main sync every 15 minutes, update check every
        /// 7 days, database maintenance every day.
        /// </summary>
        public TimeSpan CheckConnectionStatusInterval { get; set; } = TimeSpan.FromMinutes(1);

        public TimeSpan DefaultSyncInterval { get; set; } = TimeSpan.FromMinutes(15);

        public TimeSpan CheckForUpdateInterval { get; set; } = TimeSpan.FromDays(7);

        public TimeSpan LocalDbMaintainInterval { get; set; } = TimeSpan.FromDays(1);

        /// <summary>
        /// Static, unlike the other intervals, so one value is shared by every SyncModule instance.
        /// </summary>
        public static TimeSpan BackupInterval { get; set; } = TimeSpan.FromMinutes(60);

        // Define top namespaces that were to be registered into Autofac

        private static String COMMON_TASKS_NAMESPACE = typeof(DorviVio.Windows.Sync.Tasks.MainSyncTask).Namespace;
        /// <summary>
        /// Each prefix is the namespace of a marker type, so moving that type changes which types
        /// the scan registers.
        /// </summary>
        private static String REMOTE_TASKS_NAMESPACE = typeof(DorviVio.Windows.Sync.Tasks.Remote.RemoteFileSyncTask).Namespace;
        private static String LOCAL_TASKS_NAMESPACE = typeof(DorviVio.Windows.Sync.Tasks.Local.LocalFileSyncTask).Namespace;
        private static String SERVICE_TASKS_NAMESPACE = typeof(DorviVio.Windows.Sync.Tasks.Service.CheckConnectionStatusTask).Namespace;
        private static String TIMER_TASKS_NAMESPACE = typeof(DorviVio.Windows.Sync.Timers.FileActivityTimerTask).Namespace;
        private static String SERVICES_NAMESPACE = typeof(SyncProgressService).Namespace;

    }
}
