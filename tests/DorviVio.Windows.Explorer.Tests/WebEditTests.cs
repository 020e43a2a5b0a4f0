using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autofac;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// A web edit asked for as the main window's WebEditStorageFileCommand asks for it (the
    /// download command with the WebEdit post action), run by the program's activity queue against
    /// a server on this machine.
    /// </summary>
    [Collection("Program")]
    public class WebEditTests
    {
        private readonly ProgramHost _host;

        public WebEditTests(ProgramHost host)
        {
            _host = host;
        }

        [Fact]
        public void A_web_edit_is_queued_as_a_web_edit_whose_task_downloads_the_file_under_the_temp_folder()
        {
            using (var server = new LocalServer())
            {
                _host.SignIn(server);
                var content = Encoding.UTF8.GetBytes("plan");
                server.OnPage("EditStorageFile.ashx", LocalServer.Content(content));
                // A copy left by an earlier run, which the task would open without a download.
                File.Delete(Path.Combine(Path.GetTempPath(), GalsaRio.Common.Constants.AppName + "\\View", "plan.txt"));
                var scope = ActivityQueue.Begin(_host, builder => builder.RegisterType<DownloadFilesCommand>());
                try
                {
                    var queue = ActivityQueue.Run(scope);
                    FileActivityTask started = null;
                    var finished = new ManualResetEventSlim();
                    queue.TaskStarted += task => started = task;
                    queue.TaskFinished += task => finished.Set();
                    // As MainWindowState makes its WebEditStorageFileCommand; a save dialog (which
                    // ends the command here) is not asked for.
                    var webEdit = scope.Resolve<DownloadFilesCommand>(new TypedParameter(typeof(IWaitableViewModel), null), new TypedParameter(typeof(FileActivityAction), FileActivityAction.WebEdit));

                    webEdit.ExecuteAsync(new List<object> { ProgramHost.File("plan.txt", content.Length) }).Wait();

                    Assert.True(finished.Wait(TimeSpan.FromSeconds(20)));
                    Assert.IsType<WebEditStorageFileTask>(started);
                    Assert.Equal(FileActivityAction.WebEdit, started.Item.Action);
                    Assert.True(FileActivityStatus.Completed == started.Item.Status, started.Item.ErrorMessage);
                    Assert.StartsWith(Path.GetTempPath(), started.Item.LocalPath);
                    Assert.Equal(content, File.ReadAllBytes(started.Item.LocalPath));
                    Assert.Contains("path=" + Uri.EscapeDataString("https://files.example/docs/plan.txt"), server.Requests.Single(r => r.Path.EndsWith("/EditStorageFile.ashx")).Query);
                    // The open that follows is the web editor's.
                    Assert.True(((OpenFileParameters)started.Item.Parameters).IsWebEdit);
                }
                finally
                {
                    ActivityQueue.End(scope);
                }
            }
        }
    }
}
