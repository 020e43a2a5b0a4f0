using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Commands.FileVersions;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Commands.SharedFiles;
using DorviVio.Windows.Explorer.Commands.Workflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The jobs of the commands that were handed the wrong kind of item: a version or a shared
    /// item queued for download (the item the command builds, run by the task the activity queue
    /// picks for it) and Stop in the share approval workflow window; and Cancel in that window.
    /// </summary>
    [Collection("Program")]
    public class CommandFollowUpTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public CommandFollowUpTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            _scope = _host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(
                typeof(DownloadSharedFileTask), typeof(StopWatchCommand), typeof(CreateWorkflowCommand), typeof(ShareApprovalWorkflowWindowState)));
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// The download commands after the save dialog (which the test run can't show): the item
        /// each queues for a selected entry.
        /// </summary>
        private class VersionDownload : DownloadVersionCommand
        {
            public VersionDownload() : base(null, null) { }
            public FileActivityItem Queued(object selected, string localPath) => CreateFileActivityitem(selected, localPath, FileActivityAction.Download);
        }

        private class SharedDownload : DownloadSharedFilesCommand
        {
            public SharedDownload() : base(null, null) { }
            public FileActivityItem Queued(object selected, string localPath) => CreateFileActivityitem(selected, localPath, FileActivityAction.Download);
        }

        /// <summary>
        /// The share approval workflow window's state for the file, as the window resolves it, with
        /// the approvers the server lists (their XML); they load in the background.
        /// </summary>
        internal static ShareApprovalWorkflowWindowState WorkflowWindow(ILifetimeScope scope, LocalServer server, StorageItem file, string approvers = "")
        {
            var resources = System.Windows.Application.Current.Resources;
            resources["StringShareApprovalWorkflowHeaderTooltip"] = "{0} {1}";
            resources["StringShareApprovalWorkflowFooterTooltip"] = "{0}";
            server.On("Workflows.asmx", "GetApproverList", Ok("GetApproverList", approvers));
            return scope.Resolve<ShareApprovalWorkflowWindowState>(new TypedParameter(typeof(IView), null),
                new TypedParameter(typeof(IList<object>), new List<object> { file }), new TypedParameter(typeof(WorkflowType), WorkflowType.Approval));
        }

        [Fact]
        public void VersionChosenInTheVersionsListDownloadsThatVersion()
        {
            var content = Encoding.UTF8.GetBytes("The offer as first sent.");
            _server.OnPage("DownloadStorageFile.ashx", LocalServer.Content(content));
            var version = new VersionItem { VersionNo = "1.0", Size = content.Length, File = ProgramHost.File("offer.docx") };

            var item = new VersionDownload().Queued(version, Path.Combine(_host.Downloads, "offer-1.0.docx"));
            Assert.Equal(FileActivityAction.Download, item.Action);
            _host.Container.Resolve<DownloadStorageFileTask>(new TypedParameter(typeof(FileActivityItem), item)).ProcessMain();

            Assert.True(FileActivityStatus.Completed == item.Status, item.ErrorMessage);
            Assert.Equal(content, File.ReadAllBytes(item.LocalPath));
            var request = _server.Requests.Single(r => r.Path.EndsWith("/DownloadStorageFile.ashx"));
            Assert.Contains("version=1.0", request.Query);
            Assert.Contains("path=" + Uri.EscapeDataString("https://files.example/docs/offer.docx"), request.Query);
        }

        [Fact]
        public void SharedFileIsDownloadedThroughItsShare()
        {
            var content = Encoding.UTF8.GetBytes("Minutes shared by a colleague.");
            _server.OnPage("GetFile.ashx", LocalServer.Content(content));
            var shared = new SharedFileItem("minutes.txt", SharedFilesMode.SharedIn) { ShareId = "42" };
            // As the shared-files loader fills it in: the share's link and size.
            shared.File.FileUrl = "https://files.example/s/42/minutes.txt";
            shared.File.ServerSize = shared.File.Size = content.Length;

            var item = new SharedDownload().Queued(shared, Path.Combine(_host.Downloads, "minutes.txt"));
            Assert.Equal(FileActivityAction.Download, item.Action);
            _scope.Resolve<DownloadSharedFileTask>(new TypedParameter(typeof(FileActivityItem), item)).ProcessMain();

            Assert.Same(shared, ((SharedFileActivityItem)item).SharedItem);
            Assert.True(FileActivityStatus.Completed == item.Status, item.ErrorMessage);
            Assert.Equal(content, File.ReadAllBytes(item.LocalPath));
            Assert.Contains("shareId=42", _server.Requests.Single(r => r.Path.EndsWith("/GetFile.ashx")).Query);
        }

        [Fact]
        public void SharedOutFileOnAV13ServerIsDownloadedFromItsDrive()
        {
            var shared = new SharedFileItem("minutes.txt", SharedFilesMode.SharedOut) { ShareId = "42" };
            // As the shared-files loader fills it in from a V13 server: the link into the user's drive.
            shared.File.FileUrl = shared.Link = "0b5c7d9e-1f2a-4b3c-8d4e-5f6a7b8c9d0e://Minutes/minutes.txt";
            var item = new SharedDownload().Queued(shared, Path.Combine(_host.Downloads, "minutes.txt"));
            var task = _scope.Resolve<DownloadSharedFileTask>(new TypedParameter(typeof(FileActivityItem), item));
            var manager = _host.Container.Resolve<SoapManager>();
            manager.ReInit(_server.BaseUrl, "jroe", "secret", false, false, new List<StorageInfo> { ProgramHost.Drive() }, "13.0");
            try
            {
                var args = new object[] { new SharedFileDownloadInfo { ServerPath = "", LocalPath = item.LocalPath }, null, null, null };
                typeof(DownloadSharedFileTask).GetMethod("BuildDownloadUrl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(task, args);

                Assert.EndsWith("/drive/0b5c7d9e-1f2a-4b3c-8d4e-5f6a7b8c9d0e/items/download/Minutes/minutes.txt", (string)args[1]);
            }
            finally
            {
                manager.ReInit(_server.BaseUrl, "jroe", "secret", false, false, new List<StorageInfo> { ProgramHost.Drive() }, "7.2");
            }
        }

        [Fact]
        public void StopInTheWorkflowWindowEndsTheWatchOfItsItemsAndClosesIt()
        {
            _server.On("TrackChanges.asmx", "UpdateTrackChangesItems", Ok("UpdateTrackChangesItems", "<Result>true</Result>"));
            var file = ProgramHost.File("policy.docx");
            file.TrackChangesReferenceId = 7;
            var state = WorkflowWindow(_scope, _server, file);

            ((StopWatchCommand)state.StopWatchCommand).ExecuteAsync(state).Wait();

            Assert.Contains("<int>7</int>", _server.Requests.Single(r => r.Action == "UpdateTrackChangesItems").Text);
            Assert.True(state.OkTrigger);
        }

        /// <summary>
        /// A dialog closes when its view model flips the close trigger the window's behavior binds;
        /// the binding only hears of it through PropertyChanged.
        /// </summary>
        [Fact]
        public void CancelInTheWorkflowDialogTellsTheWindowToClose()
        {
            var state = WorkflowWindow(_scope, _server, ProgramHost.File("policy.docx"));
            // The window's loads still tell of their properties from other threads.
            var announced = new System.Collections.Concurrent.ConcurrentQueue<string>();
            state.PropertyChanged += (s, e) => announced.Enqueue(e.PropertyName);

            Assert.False(state.CancelTrigger);
            state.CancelDialogCommand.Execute(null);

            Assert.True(state.CancelTrigger);
            Assert.Contains(nameof(state.CancelTrigger), announced);
        }
    }
}
