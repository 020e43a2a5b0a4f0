using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Autofac;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using Xunit;

namespace DorviVio.Windows.FileActivity.Tests
{
    /// <summary>
    /// Activity items run by their tasks as the activity queue (001's FileActivityHandler) runs
    /// them: the task resolved from the container for the item, then ProcessMain; against a
    /// service on this machine and the local store.
    /// </summary>
    [Collection("Program")]
    public class FileActivityTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public FileActivityTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private T TaskFor<T>(FileActivityItem item) where T : FileActivityTask =>
            _host.Container.Resolve<T>(new TypedParameter(typeof(FileActivityItem), item));

        private static string FileInfoAnswer(string inner) =>
            $"<GetFileInfoResponse{Tempuri}><GetFileInfoResult>{inner}</GetFileInfoResult></GetFileInfoResponse>";

        [Fact]
        public void DownloadRunsToCompletedAndLeavesTheFileWithNoResumeRecord()
        {
            var content = Encoding.UTF8.GetBytes("Quarterly figures, second draft.");
            _server.OnPage("DownloadStorageFile.ashx", LocalServer.Content(content));
            var item = new FileActivityItem(ProgramHost.File("report.txt", content.Length)) { LocalPath = Path.Combine(_host.Downloads, "report.txt") };
            item.Action = FileActivityAction.Download;
            FileActivityItem finished = null;
            item.Finished += i => finished = i;

            TaskFor<DownloadStorageFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            Assert.Same(item, finished);
            Assert.Equal(content, File.ReadAllBytes(item.LocalPath));
            Assert.False(File.Exists(item.LocalPath + GalsaRio.Common.Constants.EXT_ESTEMP));
            Assert.Null(_host.Db.FindOneFileInProgressByName(@"Docs\report.txt"));
            var request = _server.Requests.Single(r => r.Path.EndsWith("/DownloadStorageFile.ashx"));
            Assert.Contains("path=" + Uri.EscapeDataString("https://files.example/docs/report.txt"), request.Query);
            Assert.Contains("token=" + ProgramHost.StorageToken, request.Query);
        }

        [Fact]
        public void DownloadInPartsResumesWhereAFinishedPartLeftOff()
        {
            // Three parts of 400,000 bytes; the first was written before the interruption.
            var content = new byte[1200000];
            new Random(7).NextBytes(content);
            var item = new FileActivityItem(ProgramHost.File("survey.bin", content.Length)) { LocalPath = Path.Combine(_host.Downloads, "survey.bin") };
            item.Action = FileActivityAction.Download;
            File.WriteAllBytes(item.LocalPath + GalsaRio.Common.Constants.EXT_ESTEMP, content.Take(400000).ToArray());
            _host.Db.AddFileInProgress(new ESFiles { Name = @"Docs\survey.bin", FileName = "survey.bin", FileURL = "https://files.example/docs/survey.bin", OldName = "400000_0_0" });
            _server.OnPage("DownloadStorageFile.ashx", LocalServer.Content(content));

            TaskFor<DownloadStorageFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            Assert.Equal(content, File.ReadAllBytes(item.LocalPath));
            Assert.Equal(2, _server.Requests.Count(r => r.Path.EndsWith("/DownloadStorageFile.ashx")));
        }

        [Fact]
        public void UploadRunsToCompletedAndRecordsTheFileInTheLocalStore()
        {
            var content = Encoding.UTF8.GetBytes("Minutes of the Tuesday meeting.");
            var local = Path.Combine(_host.Uploads, "minutes.txt");
            File.WriteAllBytes(local, content);
            // Not on the server before the upload; the size uploaded after it.
            _server.On("storage.asmx", "GetFileInfo", FileInfoAnswer("<ResultCode>-6</ResultCode><ErrorMessage>Not found</ErrorMessage>"))
                   .On("storage.asmx", "GetFileInfo", FileInfoAnswer($"<ResultCode>0</ResultCode><Result><fileUrl>https://files.example/docs/minutes.txt</fileUrl><fileName>minutes.txt</fileName><fileSize>{content.Length}</fileSize></Result>"))
                   .OnPage("UploadStorageFile.ashx", LocalServer.Status(200));
            var item = new FileActivityItem(ProgramHost.File("minutes.txt")) { LocalPath = local };
            item.Action = FileActivityAction.Upload;

            TaskFor<UploadStorageFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            var upload = _server.Requests.Single(r => r.Path.EndsWith("/UploadStorageFile.ashx"));
            Assert.Equal(content, upload.Body);
            Assert.Contains("token=" + ProgramHost.StorageToken, upload.Query);
            Assert.Contains($"length={content.Length}", upload.Query);
            var syncOptions = _host.Db.FindOneSyncOptionsByUrl("https://files.example/docs/minutes.txt");
            Assert.NotNull(syncOptions);
            Assert.False(syncOptions.IsSynced);
        }

        [Fact]
        public void UploadOfUnchangedContentIsSkippedAndEndsAsWarningWhenAskedToIgnoreIt()
        {
            var content = Encoding.UTF8.GetBytes("Unchanged budget.");
            var local = Path.Combine(_host.Uploads, "budget.txt");
            File.WriteAllBytes(local, content);
            string hash;
            using (var md5 = MD5.Create())
                hash = Convert.ToBase64String(md5.ComputeHash(content));
            _server.On("storage.asmx", "GetFileInfo", FileInfoAnswer($"<ResultCode>0</ResultCode><Result><fileUrl>https://files.example/docs/budget.txt</fileUrl><fileName>budget.txt</fileName><fileSize>{content.Length}</fileSize></Result>"))
                   .On("dorviviomobile.asmx", "GetFileHash", $"<GetFileHashResponse{Tempuri}><GetFileHashResult><ResultCode>0</ResultCode><Result><EntireHash>{hash}</EntireHash></Result></GetFileHashResult></GetFileHashResponse>");
            var item = new FileActivityItem(ProgramHost.File("budget.txt")) { LocalPath = local, Parameters = new UploadFileParameters { IsIgnoreSameFileContentError = true } };
            item.Action = FileActivityAction.Upload;

            TaskFor<UploadStorageFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Warning, item.Status);
            Assert.Equal("Same file content on the same server.", item.WarningMessage);
            Assert.DoesNotContain(_server.Requests, r => r.Path.EndsWith("/UploadStorageFile.ashx"));
        }

        [Fact]
        public void UploadOfANewVersionRefusedAgainWithTheRenewedTokenFails()
        {
            var content = Encoding.UTF8.GetBytes("Agenda for Friday, v2.");
            var local = Path.Combine(_host.Uploads, "agenda.txt");
            File.WriteAllBytes(local, content);
            // The server holds the previous version, of the same size.
            string oldHash;
            using (var md5 = MD5.Create())
                oldHash = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes("Agenda for Friday, v1.")));
            _server.On("storage.asmx", "GetFileInfo", FileInfoAnswer($"<ResultCode>0</ResultCode><Result><fileUrl>https://files.example/docs/agenda.txt</fileUrl><fileName>agenda.txt</fileName><fileSize>{content.Length}</fileSize></Result>"))
                   .On("dorviviomobile.asmx", "GetFileHash", $"<GetFileHashResponse{Tempuri}><GetFileHashResult><ResultCode>0</ResultCode><Result><EntireHash>{oldHash}</EntireHash></Result></GetFileHashResult></GetFileHashResponse>")
                   .OnPage("UploadStorageFile.ashx", LocalServer.Status(401));
            var item = new FileActivityItem(ProgramHost.File("agenda.txt")) { LocalPath = local };
            item.Action = FileActivityAction.Upload;

            TaskFor<UploadStorageFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Failed, item.Status);
            Assert.Equal(2, _server.Requests.Count(r => r.Path.EndsWith("/UploadStorageFile.ashx")));
        }

        [Fact]
        public void DownloadRefusedForAnExpiredTokenIsRetriedOnceWithTheRenewedToken()
        {
            var content = Encoding.UTF8.GetBytes("Signed contract.");
            _server.OnPage("DownloadStorageFile.ashx", LocalServer.Status(401))
                   .OnPage("DownloadStorageFile.ashx", LocalServer.Content(content));
            var item = new FileActivityItem(ProgramHost.File("contract.pdf", content.Length)) { LocalPath = Path.Combine(_host.Downloads, "contract.pdf") };
            item.Action = FileActivityAction.Download;

            TaskFor<DownloadStorageFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            Assert.Equal(2, _server.Requests.Count(r => r.Path.EndsWith("/DownloadStorageFile.ashx")));
            Assert.Equal(content, File.ReadAllBytes(item.LocalPath));
        }

        [Fact]
        public void DownloadOfAFileGoneFromTheServerFailsAndDropsItsResumeRecord()
        {
            _server.OnPage("DownloadStorageFile.ashx", LocalServer.Status(404));
            var item = new FileActivityItem(ProgramHost.File("gone.docx", 2048)) { LocalPath = Path.Combine(_host.Downloads, "gone.docx") };
            item.Action = FileActivityAction.Download;

            TaskFor<DownloadStorageFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Failed, item.Status);
            Assert.Equal(1, item.FailedAttempts);
            Assert.Contains("File not found on server", item.ErrorMessage);
            Assert.Null(_host.Db.FindOneFileInProgressByName(@"Docs\gone.docx"));
            Assert.False(File.Exists(item.LocalPath));
        }
    }

    /// <summary>
    /// The rules of an activity item and its task that the queue relies on, with no service.
    /// </summary>
    [Collection("Program")]
    public class FileActivityItemTests
    {
        public FileActivityItemTests(ProgramHost host)
        {
        }

        [Fact]
        public void ItemWithAnotherActionQueuedFinishesOnlyAfterTheLastOne()
        {
            var item = new FileActivityItem(ProgramHost.File("plan.docx"));
            item.Action = FileActivityAction.Download;
            item.Action = FileActivityAction.Open;
            var finished = 0;
            item.Finished += i => finished++;

            item.Status = FileActivityStatus.Completed;

            Assert.True(item.IsProgress);
            Assert.False(item.IsFinished);
            Assert.Equal(0, finished);
            Assert.Equal(FileActivityAction.Download, item.Action);

            Assert.True(item.MoveToNextAction());
            item.Status = FileActivityStatus.Processing;
            item.ProgressPercent = 40;
            Assert.Equal(70, item.ProgressPercent);
            item.Status = FileActivityStatus.Completed;

            Assert.Equal(FileActivityAction.Open, item.Action);
            Assert.True(item.IsFinished);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void CancelRequestedWhileItsTaskRunsEndsTheItemCancelled()
        {
            var item = new FileActivityItem(ProgramHost.File("draft.txt"))
            {
                CustomAction = new CustomActionItem { Action = i => i.RequestCancel() }
            };
            item.Action = FileActivityAction.Custom;
            var task = new CustomActionTask(item);

            task.ProcessMain();

            Assert.Equal(FileActivityStatus.Cancelled, item.Status);
            Assert.True(task.CancellationToken.IsCancellationRequested);
        }

        [Fact]
        public void FailuresOfBackgroundItemsAreRetriedLaterAndLaterWhileUserItemsFailAtOnce()
        {
            var background = new FileActivityItem(ProgramHost.File("watched.txt")) { IsFSW = true };
            var network = new WebException("The operation has timed out.", WebExceptionStatus.Timeout);

            FileActivityTask.SetFailureStatus(background, network);
            Assert.Equal(FileActivityStatus.Retrying, background.Status);
            Assert.Equal(FileActivityFailureKind.Network, background.FailureKind);
            Assert.InRange(background.NextAttempTime - DateTime.Now, TimeSpan.FromSeconds(50), TimeSpan.FromMinutes(1));

            FileActivityTask.SetFailureStatus(background, new UnauthorizedAccessException("Access denied"));
            FileActivityTask.SetFailureStatus(background, new UnauthorizedAccessException("Access denied"));
            Assert.Equal(3, background.FailedAttempts);
            Assert.Equal(FileActivityFailureKind.Generic, background.FailureKind);
            Assert.InRange(background.NextAttempTime - DateTime.Now, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5));

            var user = new FileActivityItem(ProgramHost.File("opened.txt"));
            FileActivityTask.SetFailureStatus(user, new UnauthorizedAccessException("Access denied"));
            Assert.Equal(FileActivityStatus.Failed, user.Status);
            Assert.Equal("Access denied", user.ErrorMessage);
        }
    }
}
