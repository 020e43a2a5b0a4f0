using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Commands.Workflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.ThirdSight.Tests;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The permissions and workflow windows' jobs, through their view models as the windows make
    /// them, against the SOAP answerer on this machine (007's ProgramHost, signed in).
    /// </summary>
    [Collection("Program")]
    public class PermissionTagWorkflowTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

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

        private static string Answer(string action, string inner) =>
            $"<{action}Response{Tempuri}><{action}Result><ResultCode>0</ResultCode>{inner}</{action}Result></{action}Response>";

        [Fact]
        public void PermissionsCanBeCopiedFromTheOtherSharedFoldersListed()
        {
            _server.On("share.asmx", "GetDistinctSharedStorages", Answer("GetDistinctSharedStorages",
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
            var resources = System.Windows.Application.Current.Resources;
            resources["StringShareApprovalWorkflowHeaderTooltip"] = "{0} {1}";
            resources["StringShareApprovalWorkflowFooterTooltip"] = "{0}";
            _server.On("Workflows.asmx", "GetApproverList", Answer("GetApproverList",
                "<Result><WorkflowApproverInfo><Id>7</Id><IsGroup>false</IsGroup><Name>Ann Lee</Name></WorkflowApproverInfo></Result>"));
            _server.On("Workflows.asmx", "CreateWorkflow", Answer("CreateWorkflow", ""));

            // As ShareApprovalWorkflowWindow resolves it; its approvers load in the background.
            var state = _scope.Resolve<ShareApprovalWorkflowWindowState>(new TypedParameter(typeof(IView), null),
                new TypedParameter(typeof(IList<object>), new List<object> { ProgramHost.File("policy.docx") }), new TypedParameter(typeof(WorkflowType), WorkflowType.Approval));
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
