using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Tests;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity;
using DorviVio.Windows.ThirdSight.Tests;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;
using Remote = DorviVio.Windows.Sync.Tasks.Remote;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The conflict choices of the settings page carried out by the sync's queue; against the SOAP
    /// answerer on this machine (007's ProgramHost).
    /// </summary>
    [Collection("Program")]
    public class ConflictChoiceTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public ConflictChoiceTests(ProgramHost host)
        {
            _host = host;
        }

        public void Dispose()
        {
            _server.Dispose();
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
            _server.On("storage.asmx", "GetFileInfo", Ok("GetFileInfo", $"<Result><fileUrl>https://files.example/docs/budget.txt</fileUrl><fileName>budget.txt</fileName><fileSize>{content.Length}</fileSize></Result>"))
                   .On("dorviviomobile.asmx", "GetFileHash", Ok("GetFileHash", "<Result><EntireHash>0123456789abcdef</EntireHash></Result>"))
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
