using System;
using System.Linq;
using System.Security;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Activation;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tests;
using DorviVio.Windows.ThirdSight.Tests;
using GalsaRio.Common.Wpf.Interfaces;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The first sign-in of the activation window against a server whose policy names two drives:
    /// SignIn, then StoreSettings, which refreshes the drives and settings through AutoProvisionTask
    /// as the settings page runs it; then the main window the start opens lists its drives.
    /// </summary>
    [Collection("Program")]
    public class SignInPolicyTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public SignInPolicyTests(ProgramHost host)
        {
            _host = host;
        }

        public void Dispose() => _server.Dispose();

        [Fact]
        public void A_sign_in_provisions_the_policys_drives_in_the_tree_and_follows_its_editable_address()
        {
            SignInTests.NotConfigured();
            // The table of the app's Generic.xaml that the refresh's timer items read (no entries).
            System.Windows.Application.Current.Resources["FileActivitySyncActionDescriptions"] = new DorviVio.Windows.Sync.ViewModel.FileActivity.FileActivityTimerActionDescription[0];
            // The policy as Provision.Policy.Load reads it: two drives, each with its drive policy
            // (whose OTP formats the drive settings copy), and an editable web-service address.
            var policy = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Policy type=\"Default\" name=\"Default\">" +
                "<Settings><DesktopSync>true</DesktopSync></Settings>" +
                $"<DorviVio><URL edit=\"true\">{_server.BaseUrl}</URL></DorviVio><Storages>" +
                "<Storage><Id>11</Id><Type>SP</Type><Name>Finance</Name><Path>https://files.example/finance/</Path><DrivePolicy><OTPFormats /></DrivePolicy></Storage>" +
                "<Storage><Id>12</Id><Type>SP</Type><Name>Legal</Name><Path>https://files.example/legal/</Path><DrivePolicy><OTPFormats /></DrivePolicy></Storage>" +
                "</Storages></Policy>";
            SignInChecks(_server).On("share.asmx", "Login", Ok("Login", "<Result>6f9619ff-8b86-d011-b42d-00cf4fc964ff</Result>"))
                   .On("dorviviows.asmx", "GetDefaultSettings2", Answer("GetDefaultSettings2", SecurityElement.Escape(policy)))
                   .On("dorviviows.asmx", "GetAccountStatus", Ok("GetAccountStatus", ""));

            var typed = new SignInTests.TypedPasswords();
            using (var scope = StartLinkTests.MainWindowScope(_host, builder =>
            {
                builder.RegisterType<ActivationWindowState>();
                builder.RegisterInstance(new SyncQueue()).As<IFileActivityHandler>();
                builder.RegisterInstance(typed).As<IPasswordSupplier>().As<IProxyPasswordSupplier>();
            }))
            {
                var state = scope.Resolve<ActivationWindowState>(new TypedParameter(typeof(IView), null), new TypedParameter(typeof(System.Windows.Threading.Dispatcher), null));
                state.Url = _server.BaseUrl;
                state.Username = "jdoe";
                typed.Password = "typed-secret";

                Assert.True(state.SignIn(null, CancellationToken.None, null));
                Assert.Null(state.StoreSettings(null, CancellationToken.None, null));

                Assert.Contains(_server.Requests, r => r.Action == "GetDefaultSettings2" && r.Text.Contains("6f9619ff-8b86-d011-b42d-00cf4fc964ff"));
                Assert.True(Configuration.Instance.UserSettings.EditableWS);
                // As the start (App.OnStartup) takes the activity queue before the main window loads;
                // then the main window the start opens next, as its controller resolves it, once loaded.
                StartContainerTests.AppQueue(scope);
                var window = StartLinkTests.MainWindow(scope, null, new TestView());
                window.LoadedCommand.Execute(null);
                Assert.Equal(new[] { "Finance", "Legal" }, window.FoldersTree.Where(r => r.Type == RootItemType.Storage).Select(r => r.Title).OrderBy(t => t));
            }
        }
    }
}
