using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Explorer.Commands.FileVersions;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The change notification PropertyChanged.Fody weaves for the classes that carry
    /// [NotifyPropertyChanged]: what a window's bindings hear of its view model, made as the window
    /// makes it, against the SOAP answerer on this machine (007's ProgramHost, signed in).
    /// </summary>
    [Collection("Program")]
    public class ChangeNotificationTests : IDisposable
    {
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public ChangeNotificationTests(ProgramHost host)
        {
            host.SignIn(_server);
            System.Windows.Application.Current.Resources["StringFileVersionsWindowTitle"] = "Versions of {0}";
            // The versions window's state as FileVersionsWindowController resolves it: the selected
            // file and the main window state (none here); the types ExplorerModule adds for it.
            _scope = host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<OpenedFilesHandler>();
                builder.RegisterType<FileActivityHandler>().As<IFileActivityHandler>();
                builder.RegisterTypes(typeof(RestoreVersionCommand), typeof(DownloadVersionCommand));
                builder.RegisterType<FileVersionsWindowState>()
                    .WithParameter(new TypedParameter(typeof(StorageItem), ProgramHost.File("offer.docx")))
                    .WithParameter(new TypedParameter(typeof(IMainWindowState), null));
            });
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
        }

        private FileVersionsWindowState VersionsWindow() =>
            _scope.Resolve<FileVersionsWindowState>(new TypedParameter(typeof(IView), null));

        /// <summary>
        /// The grid binds Versions, which the state replaces once the server has answered: the
        /// binding hears of the new list and shows the three versions, newest first.
        /// </summary>
        [Fact]
        public void TheVersionsGridShowsTheVersionsLoadedAfterTheWindowOpens()
        {
            _server.On("dorviviomobile.asmx", "GetVersions", Answer("GetVersions",
                "<StorageVersionInfo><Version>1.0</Version><Size>10</Size></StorageVersionInfo>" +
                "<StorageVersionInfo><Version>3.0</Version><Size>14</Size></StorageVersionInfo>" +
                "<StorageVersionInfo><Version>2.0</Version><Size>12</Size></StorageVersionInfo>"));

            var state = VersionsWindow();
            // What a binding does: it listens, reads the list, and reads it again on each notice.
            ObservableCollection<VersionItem> bound = null;
            ((INotifyPropertyChanged)state).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FileVersionsWindowState.Versions))
                    bound = state.Versions;
            };
            bound = bound ?? state.Versions;

            Assert.True(SpinWait.SpinUntil(() => bound.Count == 3, TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "3.0", "2.0", "1.0" }, bound.Select(v => v.VersionNo));
        }
    }
}
