using System;
using System.Collections.Generic;
using Autofac;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Commands.Workflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.FileActivity.Tests;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// A dialog closes when its view model flips the close trigger the window's behavior binds; the
    /// binding only hears of it through PropertyChanged.
    /// </summary>
    [Collection("Program")]
    public class DialogCloseTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public DialogCloseTests(ProgramHost host)
        {
            host.SignIn(_server);
            _scope = host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(
                typeof(StopWatchCommand), typeof(CreateWorkflowCommand), typeof(ShareApprovalWorkflowWindowState)));
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void CancelInTheWorkflowDialogTellsTheWindowToClose()
        {
            var resources = System.Windows.Application.Current.Resources;
            resources["StringShareApprovalWorkflowHeaderTooltip"] = "{0} {1}";
            resources["StringShareApprovalWorkflowFooterTooltip"] = "{0}";
            _server.On("Workflows.asmx", "GetApproverList", $"<GetApproverListResponse{Tempuri}><GetApproverListResult><ResultCode>0</ResultCode></GetApproverListResult></GetApproverListResponse>");
            var state = _scope.Resolve<ShareApprovalWorkflowWindowState>(new TypedParameter(typeof(IView), null),
                new TypedParameter(typeof(IList<object>), new List<object> { ProgramHost.File("policy.docx") }), new TypedParameter(typeof(WorkflowType), WorkflowType.Approval));
            var announced = new List<string>();
            state.PropertyChanged += (s, e) => announced.Add(e.PropertyName);

            Assert.False(state.CancelTrigger);
            state.CancelDialogCommand.Execute(null);

            Assert.True(state.CancelTrigger);
            Assert.Contains(nameof(state.CancelTrigger), announced);
        }
    }
}
