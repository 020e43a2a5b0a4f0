using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Activation;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Tests;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity;
using DorviVio.Windows.ThirdSight.Tests;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Wpf.Interfaces;
using Xunit;
using Remote = DorviVio.Windows.Sync.Tasks.Remote;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The first sign-in's address, and the conflict choices of the settings page carried out by
    /// the sync's queue; against the SOAP answerer on this machine (007's ProgramHost).
    /// </summary>
    [Collection("Program")]
    public class FirstSignInConflictTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public FirstSignInConflictTests(ProgramHost host)
        {
            _host = host;
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// The settings control's password boxes, as typed.
        /// </summary>
        private class TypedPasswords : IPasswordSupplier, IProxyPasswordSupplier
        {
            public string Password = "";
            public event Action PasswordChanged;
            public event Action ProxyPasswordChanged;
            public string GetPassword() => Password;
            public void SetPassword(string value) { Password = value ?? ""; PasswordChanged?.Invoke(); }
            public string GetProxyPassword() => "";
            public void SetProxyPassword(string value) => ProxyPasswordChanged?.Invoke();
        }

        /// <summary>
        /// The activation window's view model as ActivationWindow makes it, on the profile as it
        /// stands.
        /// </summary>
        private ActivationWindowState SignInWindow(ILifetimeScope scope) =>
            scope.Resolve<ActivationWindowState>(new TypedParameter(typeof(IView), null),
                new TypedParameter(typeof(System.Windows.Threading.Dispatcher), null),
                new TypedParameter(typeof(IFileActivityHandler), null));

        [Fact]
        public void On_a_fresh_profile_the_address_can_be_typed_and_is_signed_in_to()
        {
            // A fresh profile: no server, no user, the present settings' default policy.
            CommonSettings.Instance.Url = "";
            Configuration.Instance.UserSettings.UserName = null;
            Configuration.Instance.UserSettings.EditableWS = false;
            System.Windows.Application.Current.Resources["ArrayProxyTypes"] = new[] { "none", "browser", "custom" };
            _server.On("dorviviows.asmx", "GetVersion", $"<GetVersionResponse{Tempuri}><GetVersionResult>7.2.0.0</GetVersionResult></GetVersionResponse>")
                   .On("dorviviows.asmx", "GetDeviceStatus", $"<GetDeviceStatusResponse{Tempuri}><GetDeviceStatusResult>1;A</GetDeviceStatusResult></GetDeviceStatusResponse>")
                   .On("share.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>6f9619ff-8b86-d011-b42d-00cf4fc964ff</Result></LoginResult></LoginResponse>");
            var typed = new TypedPasswords();

            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<ActivationWindowState>();
                builder.RegisterType<SyncProvisionService>();
                builder.RegisterInstance(typed).As<IPasswordSupplier>().As<IProxyPasswordSupplier>();
            }))
            {
                var state = SignInWindow(scope);

                Assert.True(state.IsUrlEditable);
                state.Url = _server.BaseUrl;
                state.Username = "jdoe";
                typed.Password = "typed-secret";
                Assert.True(state.SignIn(null, CancellationToken.None, null));
                Assert.Contains("typed-secret", _server.Requests.Single(r => r.Action == "Login").Text);
            }
        }

        [Fact]
        public void After_the_first_sign_in_the_address_follows_the_servers_policy()
        {
            _host.SignIn(_server);
            Configuration.Instance.UserSettings.UserName = "jroe";
            Configuration.Instance.UserSettings.EditableWS = false;
            System.Windows.Application.Current.Resources["ArrayProxyTypes"] = new[] { "none", "browser", "custom" };

            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<ActivationWindowState>();
                builder.RegisterType<SyncProvisionService>();
                builder.RegisterInstance(new TypedPasswords()).As<IPasswordSupplier>().As<IProxyPasswordSupplier>();
            }))
            {
                Assert.False(SignInWindow(scope).IsUrlEditable);
            }
        }

        /// <summary>
        /// A file in conflict: on disk under the sync root, with its conflict row.
        /// </summary>
        private void Conflict(string name, string content)
        {
            File.WriteAllText(Path.Combine(_host.Root, @"Docs\" + name), content);
            _host.Db.AddConflictFile(new ESFiles
            {
                Name = @"Docs\" + name,
                FileName = name,
                FileURL = "https://files.example/docs/" + name,
                IsFolder = false,
                LocalSize = content.Length,
                ServerSize = 3,
                ServerLMT = 1709283600,
            });
        }

        [Fact]
        public void Keep_local_uploads_the_local_copy_and_take_server_downloads_the_servers()
        {
            _host.SignIn(_server);
            var content = Encoding.UTF8.GetBytes("Local figures.");
            Conflict("budget.txt", "Local figures.");
            Conflict("minutes.txt", "Local minutes.");
            _server.On("storage.asmx", "GetFileInfo", $"<GetFileInfoResponse{Tempuri}><GetFileInfoResult><ResultCode>0</ResultCode><Result><fileUrl>https://files.example/docs/budget.txt</fileUrl><fileName>budget.txt</fileName><fileSize>{content.Length}</fileSize></Result></GetFileInfoResult></GetFileInfoResponse>")
                   .On("dorviviomobile.asmx", "GetFileHash", $"<GetFileHashResponse{Tempuri}><GetFileHashResult><ResultCode>0</ResultCode><Result><EntireHash>0123456789abcdef</EntireHash></Result></GetFileHashResult></GetFileHashResponse>")
                   .OnPage("UploadStorageFile.ashx", LocalServer.Status(200));
            // The table of the app's Generic.xaml that the queued items look their description up in.
            System.Windows.Application.Current.Resources["FileActivitySyncActionDescriptions"] = new FileActivityTimerActionDescription[0];
            var queue = new SyncQueue();
            var counts = new List<int>();
            Messenger.Default.Register<ConflictFilesChangedMessage>(counts, m => counts.Add(m.NewCount));

            try
            {
                using (var scope = _host.Container.BeginLifetimeScope(builder =>
                {
                    builder.RegisterInstance(queue).As<IFileActivityHandler>();
                    builder.RegisterInstance(new TestView()).As<IView>();
                    builder.RegisterType<ConflictFileHandler>().SingleInstance();
                    builder.RegisterType<ConflictsUCState>().SingleInstance();
                    builder.RegisterTypes(typeof(UploadQueueService), typeof(Remote.ConflictFileSyncTask), typeof(Remote.UploadStorageFileSyncTask), typeof(DownloadStorageFileSyncTask));
                }))
                {
                    // The conflict count and the settings page, as the program makes them.
                    scope.Resolve<ConflictFileHandler>();
                    var page = scope.Resolve<ConflictsUCState>();
                    page.ConflictItems.Single(c => c.FileName == "budget.txt").IsKeepLocalCopy = true;
                    page.ConflictItems.Single(c => c.FileName == "minutes.txt").IsTakeServerCopy = true;

                    page.ResolveCommand.Execute(null);

                    Assert.Null(_host.Db.FindOneConflictFileByName(@"Docs\budget.txt"));
                    Assert.Null(_host.Db.FindOneConflictFileByName(@"Docs\minutes.txt"));
                    Assert.Equal(0, counts.Last());
                    var queued = queue.Queued.ToDictionary(i => i.StorageItem.Title);
                    Assert.Equal(typeof(DownloadStorageFileSyncTask), queued["minutes.txt"].TaskType);
                    Assert.Equal("https://files.example/docs/minutes.txt", queued["minutes.txt"].StorageItem.FileUrl);
                    var upload = queued["budget.txt"];
                    Assert.Equal(typeof(Remote.ConflictFileSyncTask), upload.TaskType);

                    // The activity queue runs the upload.
                    ((FileActivityTask)scope.Resolve(upload.TaskType, new TypedParameter(typeof(FileActivitySyncItem), upload))).ProcessMain();

                    Assert.Equal(content, _server.Requests.Single(r => r.Path.EndsWith("/UploadStorageFile.ashx")).Body);
                }
            }
            finally
            {
                Messenger.Default.Unregister(counts);
            }
        }
    }
}
