using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Autofac;
using Autofac.Core;
using DorviVio.Desktop.Core.Configuration;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tests;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using LocalStoreHelper = DorviVio.Windows.LocalStore.Helpers.DbContextHelper;

namespace DorviVio.Windows.ThirdSight.Tests
{
    /// <summary>
    /// The app as ApplicationInitHandler (001) builds it for ThirdSight: the application's resources,
    /// the local store opened beside the executable, the sync root, and the container with the modules
    /// that 001's App.config lists under OptionalModules, loaded as LoadOptionalModules loads them.
    /// 001's own pieces are stood in for: its settings and IDbContextHelper providers, and its activity
    /// queue, whose AddToQueue here only records the items.
    /// </summary>
    public sealed class ThirdSightHost : IDisposable
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "dwts-tests-" + Guid.NewGuid().ToString("N"));

        public IContainer Container { get; }
        public List<Type> OptionalModules { get; } = new List<Type>();
        public SyncQueue Queue { get; } = new SyncQueue();
        public IMessenger Messenger { get; } = new Messenger();
        public DownloadsDbContext Db => LocalStoreHelper.Instance.DownloadsDb;
        public string Root { get; } = Path.Combine(Dir, "root") + Path.DirectorySeparatorChar;

        public ThirdSightHost()
        {
            Directory.CreateDirectory(Root);

            // The tables of the app's Generic.xaml that an activity item looks its icon and
            // description up in (here without entries).
            new Application();
            Application.Current.Resources["FileActivityActionIcons"] = new FileActivityActionIconInfo[0];
            Application.Current.Resources["FileAcitivityActions"] = new FileActivityActionDecription[0];

            var store = new LocalStoreHelper(Path.Combine(Dir, "Explorer.exe"), Messenger);
            Assert.True(store.DoInitializeDb());

            var builder = new ContainerBuilder();
            builder.RegisterInstance(Messenger).As<IMessenger>();
            builder.RegisterInstance(new ProgramProviders()).As<IApplicationSettings>().As<IDbContextHelper>();
            builder.RegisterType<CommonService>().SingleInstance();
            builder.RegisterInstance(Queue).As<IFileActivityHandler>();

            // As ApplicationInitHandler.LoadOptionalModules, for the modules of this part (the
            // others listed, of 002 and 003, have their own tests).
            foreach (ModuleElement module in ModulesSection.GetConfig().Modules)
            {
                var moduleType = Type.GetType(module.Type);
                if (moduleType?.Assembly == typeof(ThirdSightModule).Assembly && moduleType.IsAssignableTo<IModule>())
                {
                    builder.RegisterModule(Activator.CreateInstance(moduleType) as IModule);
                    OptionalModules.Add(moduleType);
                }
            }

            Container = builder.Build();

            // WPF would load these from the dictionary the module merges
            // (Resources/LocaleStrings.xaml of 022); the stand-in loads nothing from a Source.
            var strings = Application.Current.Resources.MergedDictionaries.Last();
            strings["StringSendTo"] = "Send to";
            strings["StringThirdSight"] = "ThirdSight";
            strings["TSSentTo"] = '\uf1d8';

            // At start the program makes the sync root through the Windows shell
            // (CommonService.Process); here the root is a folder of this run.
            typeof(CommonService).GetProperty(nameof(CommonService.RootPath)).SetValue(Container.Resolve<CommonService>(), Root);
        }

        public void Dispose()
        {
            Container.Dispose();
            Db.Dispose();
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Stands in for 001's ApplicationInfoProvider (settings) and Handlers.DbContextHelper.
        /// </summary>
        private class ProgramProviders : IApplicationSettings, IDbContextHelper
        {
            public int FilesCountLimit => 20000;
            public ulong MinFreeSpace => 1073741824;
            public int LastXSecondsDeviation => 5;
            public string ExecutableFullPath => Path.Combine(Dir, "Explorer.exe");
            public string InstanceName => null;
            public string InstanceTitle => "Desktop";

            public T GetDbContext<T>(int threadId) where T : FileCacheDbContext => LocalStoreHelper.Instance.DownloadsDb as T;
        }
    }

    [CollectionDefinition("ThirdSight")]
    public class ThirdSightCollection : ICollectionFixture<ThirdSightHost>
    {
    }
}
