using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks.Backup;
using DorviVio.Windows.ThirdSight.Tests;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The settings window's backup page, as SettingsWindowController makes it from the program's
    /// services (007's ProgramHost) and the local store.
    /// </summary>
    [Collection("Program")]
    public class BackupWatchTests
    {
        private readonly ProgramHost _host;

        public BackupWatchTests(ProgramHost host)
        {
            _host = host;
        }

        [Fact]
        public void A_user_backup_folder_is_listed_while_the_settings_enable_it_and_leaves_the_list_when_removed()
        {
            var folder = Path.Combine(ProgramHost.Dir, "Reports", "2026");
            Configuration.Instance.Debug.IsUserBackupEnabled = true;
            try
            {
                using (var scope = _host.Container.BeginLifetimeScope(builder =>
                {
                    builder.RegisterType<BackupDbService>();
                    builder.RegisterType<BackupService>();
                    builder.RegisterType<OpenedFilesHandler>();
                    builder.RegisterType<FileActivityHandler>().As<IFileActivityHandler>();
                    builder.RegisterType<BackupStatusUCState>();
                }))
                {
                    scope.Resolve<BackupDbService>().AddBackupPaths(new List<string> { folder });
                    var state = scope.Resolve<BackupStatusUCState>(new TypedParameter(typeof(IView), new TestView { Answer = MessageBoxResult.Yes }),
                        new TypedParameter(typeof(Dispatcher), null));
                    Assert.Equal(new[] { folder }, state.BackupItemsList.Select(i => i.Path));

                    state.DeleteBackupPathCommand.Execute(folder);

                    Assert.Empty(state.BackupItemsList);
                }
            }
            finally
            {
                Configuration.Instance.Debug.IsUserBackupEnabled = false;
            }
        }
    }
}
