using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;
using StorageAccess = DorviVio.Windows.Common.Provision.StorageAccess;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Commands.CreateShare;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Commands.ManagePermissions;
using DorviVio.Windows.Explorer.Commands.SharedFiles;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.ThirdSight.Tests;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The share, file request and permissions windows' jobs through their view models as the
    /// windows make them, against the SOAP answerer on this machine (007's ProgramHost, signed in
    /// to a v12 server); what a command runs behind its progress window (which can't open here) is
    /// run as that window runs it.
    /// </summary>
    [Collection("Program")]
    public class SharesAndPermissionsTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly TestView _view = new TestView();

        public SharesAndPermissionsTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            // The patterns of the app's LocaleStrings.xaml that a recipient is checked against.
            var resources = System.Windows.Application.Current.Resources;
            resources["StringEmailRegex"] = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            resources["StringMobileNoRegex"] = @"^\+?[0-9 ()\-]{6,20}$";
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// The policy of the drive "Docs" (the one the program host's files are on).
        /// </summary>
        private static DrivePolicySettings Policy => Configuration.Instance.Storages[0].PolicySettings;

        // As CreateShareWindow.Initialize makes it, with the mode and files EditShareCommand hands it.
        private CreateShareWindowState NewShare(StorageItem file, CreateShareWindowMode mode = CreateShareWindowMode.Create)
        {
            var state = new CreateShareWindowState(_view, _host.Container.Resolve<IShareApi>(), _host.Container.Resolve<IDriveFilesApi>(),
                _host.Container.Resolve<ILoginStatusProvider>(), _host.Container.Resolve<IApiVersionProvider>());
            state.Mode = mode;
            state.Files = new ObservableCollection<StorageItem> { file };
            return state;
        }

        /// <summary>
        /// The window's Loaded, then the wait for the policy it loads.
        /// </summary>
        private static void Open(CreateShareWindowState state)
        {
            state.LoadedCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => state.ShareOptions.MaxExpireAt != default(DateTime), 5000));
        }

        /// <summary>
        /// What CreateShareCommand runs behind its progress window.
        /// </summary>
        private static SoapResult Share(CreateShareWindowState state) =>
            (SoapResult)typeof(CreateShareCommand).GetMethod("CreateShare", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(state.CreateShareCommand, new object[] { null, CancellationToken.None, state });

        [Fact]
        public void A_share_made_in_the_window_follows_the_drive_policy()
        {
            var file = ProgramHost.File("report.docx");
            Policy.InternalSharing = false;
            Policy.ExternalSharing = true;
            Policy.OTPRequired = true;
            Policy.DefaultShareDuration = 7;
            _server.On("share.asmx", "GetUsersToShare", Ok("GetUsersToShare", ""))
                   .On("share.asmx", "ShareItems", Ok("ShareItems", ""));
            var state = NewShare(file);
            Open(state);

            state.AutoCompleteQuery = "ann";
            // (Searches of other windows, whose typing ended, may reach this server too.)
            Func<LocalServer.Request, bool> isSearch = r => r.Action == "GetUsersToShare" && r.Text.Contains("<FilterQuery>ann</FilterQuery>");
            Assert.True(SpinWait.SpinUntil(() => _server.Requests.Any(isSearch), 10000));
            state.AddRecipientCommand.Execute(new UserItem { FullName = "Ann Lee", Email = "alee@example.org", Mobile = "+44 20 7946 0000", RecipientType = RecipientType.External });
            Assert.True(state.Validate());
            Share(state);

            var search = _server.Requests.First(isSearch).Text;
            Assert.Contains("<OnlyExternalUsers>true</OnlyExternalUsers>", search);
            Assert.Contains("<OnlyInternalUsers>false</OnlyInternalUsers>", search);
            var shared = _server.Requests.Single(r => r.Action == "ShareItems").Text;
            Assert.Contains("alee@example.org", shared);
            Assert.Contains("<OtpRequired>true</OtpRequired>", shared);
            Assert.Contains("<ExpiryDate>" + DateTime.Now.AddDays(7).ToUniversalTime().ToString("yyyy-MM-dd"), shared);
        }

        [Fact]
        public void A_share_whose_required_expiry_is_too_soon_is_not_sent()
        {
            var file = ProgramHost.File("report.docx");
            Policy.InternalSharing = true;
            Policy.ExpireRequired = true;
            _server.On("share.asmx", "ShareItems", Ok("ShareItems", ""));
            var state = NewShare(file);
            Open(state);
            state.AddRecipientCommand.Execute(new UserItem { FullName = "Ann Lee", Email = "alee@example.org", RecipientType = RecipientType.Internal });
            var checkedProperties = new List<string>();
            state.ShareOptions.ErrorsChanged += (s, e) => checkedProperties.Add(e.PropertyName);

            state.CreateShareCommand.Execute(state);

            Assert.Contains(nameof(ShareOptionsItem.ExpireAt), checkedProperties);
            Assert.NotEmpty(state.ShareOptions.GetErrors(nameof(ShareOptionsItem.ExpireAt)).Cast<string>());
            Assert.DoesNotContain(_server.Requests, r => r.Action == "ShareItems");
        }

        [Fact]
        public void An_edited_share_opens_with_its_recipient_and_sends_the_one_added_with_its_own_expiry()
        {
            _server.On("share.asmx", "ShareItems", Ok("ShareItems", ""))
                   .On("share.asmx", "UpdateSharedInfo", Ok("UpdateSharedInfo", "<Result>true</Result>"));
            // The shared-out entry the shared files panel hands the Edit share command, as its
            // loader fills it in.
            var share = new SharedFileItem("report.docx", SharedFilesMode.SharedOut)
            {
                ShareId = "12",
                ExpireAt = DateTime.Now.AddDays(3),
                User = new UserItem { UserId = 31, FullName = "Bob Ray", Email = "bray@example.org", RecipientType = RecipientType.UserMode }
            };
            share.File.FileUrl = "https://files.example/docs/report.docx";
            var state = NewShare(share.File, CreateShareWindowMode.Edit);
            state.LoadShareInfo(share);
            Open(state);

            Assert.Equal("bray@example.org", state.Recipients.Single().User.Email);
            Assert.Equal(12, state.OriginalRecipients.Single().Options.ShareId);
            state.AddRecipientCommand.Execute(new UserItem { FullName = "Ann Lee", Email = "alee@example.org", RecipientType = RecipientType.External });
            // The added recipient picked in the grid, and its own expiry set.
            state.SelectedUsersChanged.Execute(state.Recipients.Last());
            state.ShareOptions.ExpireAt = DateTime.Now.AddDays(10);
            Assert.True(state.Validate());
            Share(state);

            var shared = _server.Requests.Single(r => r.Action == "ShareItems").Text;
            Assert.Contains("alee@example.org", shared);
            Assert.DoesNotContain("bray@example.org", shared);
            Assert.Contains("<ExpiryDate>" + DateTime.Now.AddDays(10).ToUniversalTime().ToString("yyyy-MM-dd"), shared);
            var updated = _server.Requests.Single(r => r.Action == "UpdateSharedInfo").Text;
            Assert.Contains("<ShareId>12</ShareId>", updated);
            Assert.Contains("<ExpireDate>" + DateTime.Now.AddDays(3).ToUniversalTime().ToString("yyyy-MM-dd"), updated);
        }

        /// <summary>
        /// The file requests panel's download command after its save dialog (which the test run
        /// can't show): the item it queues for the selected entry.
        /// </summary>
        private class RequestedDownload : DownloadRequestedFilesCommand
        {
            public FileActivityItem Queued(SharedFileItem selected, string localPath) => CreateFileActivityItem(selected, localPath);
        }

        [Fact]
        public void A_file_uploaded_to_a_request_is_downloaded_from_its_request()
        {
            var content = Encoding.UTF8.GetBytes("Invoice uploaded by a customer.");
            _server.On("dorviviomobile.asmx", "LoginEx", Answer("LoginEx", $"0;{Guid.NewGuid()}"))
                   .OnPage("DownloadStorageFile.ashx", LocalServer.Content(content));
            // A file uploaded to the request 5, as the file requests panel's loader lists it.
            var requested = (SharedFileItem)typeof(UploadRequestsLoaderTask).GetMethod("GetSharedFileItem", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(SharedFilesPath), typeof(ESFileInfo) }, null)
                .Invoke(null, new object[] { new SharedFilesPath { ShareId = "5", Path = "Invoices", Owner = "jroe" },
                    new ESFileInfo { FileName = "invoice.pdf", ServerPath = "Invoices/jroe@example.org/invoice.pdf", ServerSize = content.Length } });

            var item = new RequestedDownload().Queued(requested, Path.Combine(_host.Downloads, "invoice.pdf"));
            Assert.Equal(FileActivityAction.Download, item.Action);
            // The task the activity queue picks for it, run as the queue runs it.
            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<OpenedFilesHandler>();
                builder.RegisterType<FileActivityHandler>().As<IFileActivityHandler>();
                builder.RegisterType<DownloadRequestedFileTask>();
            }))
            {
                var queue = scope.Resolve<IFileActivityHandler>();
                var task = (FileActivityTask)typeof(FileActivityHandler).GetMethod("GetTaskForItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(queue, new object[] { item });
                Assert.IsType<DownloadRequestedFileTask>(task);
                task.ProcessMain();
            }

            Assert.True(FileActivityStatus.Completed == item.Status, item.ErrorMessage);
            Assert.Equal(content, File.ReadAllBytes(item.LocalPath));
            Assert.Contains("path=" + Uri.EscapeDataString("Invoices/jroe@example.org/invoice.pdf"), _server.Requests.Single(r => r.Path.EndsWith("/DownloadStorageFile.ashx")).Query);
        }

        [Fact]
        public void The_permissions_window_lists_the_folder_permissions_and_applies_an_added_recipient()
        {
            const string url = "https://files.example/docs/Plans";
            _server.On("share.asmx", "GetDistinctSharedStorages", Ok("GetDistinctSharedStorages", ""))
                   .On("share.asmx", "GetSharedStorages", Ok("GetSharedStorages", "<Result>" +
                       $"<SharedStorage><SharedStorageId>40</SharedStorageId><RecipientName>Bob Ray</RecipientName><RecipientEmail>bray@example.org</RecipientEmail><RecipientId>31</RecipientId><StorageUrl>{url}</StorageUrl><StorageName>Plans</StorageName>" +
                       "<Permissions><StoragePermissionType>Read</StoragePermissionType></Permissions><ShareInitiator>false</ShareInitiator><NoExpiry>true</NoExpiry></SharedStorage></Result>"))
                   .On("share.asmx", "ShareStorage", Ok("ShareStorage", ""))
                   .On("share.asmx", "UpdateSharedStorages", Ok("UpdateSharedStorages", ""));
            var folder = new FolderItem("Plans") { Parent = ProgramHost.File("anchor.txt").Root, IsFolder = true, FileUrl = url };
            // As ManagePermissionsWindow resolves it (the state does not read the sync service),
            // then the window's Loaded.
            var state = new ManagePermissionsWindowState(_view, folder, null);
            state.LoadedCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => !state.IsLoading, 5000));

            Assert.Equal("bray@example.org", state.PermissionsList.Single().Email);
            Assert.Equal(StorageAccess.Reader, state.PermissionsList.Single().Permission);
            Assert.Contains(StorageAccess.Contributor, state.SelectPermissionsList);
            // The name and e-mail boxes, then New.
            state.Recipient.FullName = "Ann Lee";
            state.Recipient.Email = "alee@example.org";
            state.Recipient.RecipientType = RecipientType.External;
            state.AddPermissionCommand.Execute(state.Recipient);
            Assert.True(state.IsCreateExternalRecipientGroupEnabled);
            typeof(ApplyPermissionsCommand).GetMethod("ApplyPermissions", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(state.ApplyPermissionsCommand, new object[] { null, CancellationToken.None, state });

            var added = _server.Requests.Single(r => r.Action == "ShareStorage").Text;
            Assert.Contains("alee@example.org", added);
            Assert.DoesNotContain("bray@example.org", added);
            Assert.Contains("<SharedStorageId>40</SharedStorageId>", _server.Requests.Single(r => r.Action == "UpdateSharedStorages").Text);
        }

        [Fact]
        public void Leaving_a_shared_folder_names_its_shared_storage_to_a_v12_server()
        {
            _server.On("share.asmx", "RemoveMyAccess", Ok("RemoveMyAccess", "<Result>true</Result>"));
            // A folder of a drive shared with the user: the server's shared storage 42.
            var drive = ProgramHost.Drive();
            drive.Id = drive.StorageSpaceId = 42;
            drive.DriveId = Guid.NewGuid();
            drive.IsShared = true;
            var root = new RootItem(drive);
            var folder = new FolderItem("Reports") { Parent = root, IsFolder = true };
            // As the main window's scope makes it; what it runs behind its progress window.
            var command = new RemoveMyAccessCommand(null, null, null, _host.Container.Resolve<IManageApi>());
            var result = (SoapResult)typeof(RemoveMyAccessCommand).GetMethod("RemoveMyAccessCall", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(command, new object[] { null, CancellationToken.None, folder });

            Assert.True(result.IsSuccess, result.ErrorMessage);
            Assert.Contains("<SharedStorageId>42</SharedStorageId>", _server.Requests.Single(r => r.Action == "RemoveMyAccess").Text);
        }
    }
}
