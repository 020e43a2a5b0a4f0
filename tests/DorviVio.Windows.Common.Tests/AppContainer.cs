using System;
using System.Net;
using Autofac;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using DorviVio.Windows.Common.Interfaces;

namespace DorviVio.Windows.Common.Tests
{
    /// <summary>
    /// The program's container (ProgramContainer) with 001's credentials and application info
    /// providers stood in for, around settings files of this run.
    /// </summary>
    public sealed class AppContainer : IDisposable
    {
        public IContainer Container { get; }

        public AppContainer()
        {
            TestSettings.Reset();
            Container = ProgramContainer.Build(new ProgramProviders());
        }

        public void Dispose()
        {
            Container.Dispose();
            System.IO.Directory.Delete(TestSettings.Dir, true);
        }

        /// <summary>
        /// Stands in for 001's CredentialsProvider and ApplicationInfoProvider.
        /// </summary>
        public class ProgramProviders : ICredentialsStore, IApplicationInfoProvider, IApplicationSettings
        {
            public string Url => "http://127.0.0.1:9/v13/esws/";
            public NetworkCredential Credentials => new NetworkCredential("jroe", "secret");
            public bool IsSso => false;
            public TlsProtocolMode TlsProtocolMode => TlsProtocolMode.Auto;
            public string AppName => "Desktop";
            public string AppVersion => "1.0";
            public string ConfigPath => TestSettings.Dir;
            public string LogPath => null;
            public string ProfilePath => null;
            public bool IsHide => false;
            public string InstanceName => null;
            public string UrlToOpen => null;
            public int FilesCountLimit => 20000;
            public ulong MinFreeSpace => 1073741824;
            public int LastXSecondsDeviation => 0;
            public string ExecutableFullPath => typeof(AppContainer).Assembly.Location;
            public string InstanceTitle => "Desktop";
        }
    }
}
