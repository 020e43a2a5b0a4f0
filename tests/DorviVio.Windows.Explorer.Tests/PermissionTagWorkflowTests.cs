using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Commands.Workflows;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.ThirdSight.Tests;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The permissions and workflow windows' jobs, through their view models as the windows make
    /// them, against the SOAP answerer on this machine (007's ProgramHost, signed in).
    /// </summary>
    [Collection("Program")]
    public class PermissionTagWorkflowTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public PermissionTagWorkflowTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            _scope = _host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(
                typeof(StopWatchCommand), typeof(CreateWorkflowCommand), typeof(ShareApprovalWorkflowWindowState)));
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void PermissionsCanBeCopiedFromTheOtherSharedFoldersListed()
        {
            _server.On("share.asmx", "GetDistinctSharedStorages", Ok("GetDistinctSharedStorages",
                "<Result><DistinctSharedStorage><StorageUrl>https://files.example/docs/Plans</StorageUrl><StorageName>Plans</StorageName></DistinctSharedStorage>" +
                "<DistinctSharedStorage><StorageUrl>https://files.example/docs/Board</StorageUrl><StorageName>Board</StorageName></DistinctSharedStorage></Result>"));
            var folder = new FolderItem("Plans") { Parent = ProgramHost.File("anchor.txt").Root, IsFolder = true, FileUrl = "https://files.example/docs/Plans" };

            // As ManagePermissionsWindow resolves it (the state does not read the sync service).
            var state = new ManagePermissionsWindowState(new TestView(), folder, null);

            Assert.Equal(new[] { "Board" }, state.CopyPermissionsFromList.Select(c => c.Name));
        }

        [Fact]
        public void ANewWorkflowIsCreatedWithTheApproverCheckedInTheWindow()
        {
            _server.On("Workflows.asmx", "CreateWorkflow", Ok("CreateWorkflow", ""));

            var state = CommandFollowUpTests.WorkflowWindow(_scope, _server, ProgramHost.File("policy.docx"),
                "<Result><WorkflowApproverInfo><Id>7</Id><IsGroup>false</IsGroup><Name>Ann Lee</Name></WorkflowApproverInfo></Result>");
            Assert.True(SpinWait.SpinUntil(() => state.Owners != null, 5000));
            state.Owners.Single(o => o.User.FullName == "Ann Lee").User.IsChecked = true;

            ((CreateWorkflowCommand)state.CreateWorkflowCommand).ExecuteAsync(state).Wait();

            var request = _server.Requests.Single(r => r.Action == "CreateWorkflow").Text;
            Assert.Contains("<int>7</int>", request);
            Assert.Contains("policy.docx", request);
            Assert.True(state.OkTrigger);
        }
    }
}
