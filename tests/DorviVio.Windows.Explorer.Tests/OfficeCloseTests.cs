using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Tasks.FileOpen;
using DorviVio.Windows.Explorer.Tasks.Models;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// An Office document opened from the app: the open that checks it out, the Word task's finish
    /// when its window has closed (Office itself does not run here), and the jobs the activity queue
    /// runs for them, against a SOAP answerer on this machine.
    /// </summary>
    [Collection("Program")]
    public class OfficeCloseTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public OfficeCloseTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            // The watchdog's timer, which an open task stops when its document closes (ExplorerModule
            // starts it; here it is not started).
            _scope = ActivityQueue.Begin(_host, builder =>
            {
                builder.Register(c => new DorviVio.Windows.Sync.Timers.Timer(TimeSpan.FromMinutes(1), typeof(WatchDogMonitor), null, c.Resolve<ILifetimeScope>()))
                    .Named<ITimer>("WatchDogTimer").SingleInstance();
                // The application's dispatcher, as the start registers it.
                builder.RegisterInstance(Dispatcher.CurrentDispatcher);
            });
        }

        public void Dispose()
        {
            ActivityQueue.End(_scope);
            _server.Dispose();
        }

        private string LocalFile(string name, string content)
        {
            var path = Path.Combine(_host.Root, "Docs", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void A_closed_Word_document_is_handed_to_the_close_task_with_its_check_out_and_leaves_the_opened_files()
        {
            var file = ProgramHost.File("minutes.docx");
            var local = LocalFile("minutes.docx", "Minutes of the meeting.");
            // The document, unchanged, is still checked out by this user (not locked against him).
            _server.On("storage.asmx", "GetFileInfo", Answer("GetFileInfo",
                       "<ResultCode>0</ResultCode><Result><fileUrl>https://files.example/docs/minutes.docx</fileUrl><fileName>minutes.docx</fileName><CheckedOutBy>jroe</CheckedOutBy><Locked>false</Locked></Result>"))
                   .On("storage.asmx", "UndoCheckOutFile", Answer("UndoCheckOutFile",
                       "<ResultCode>0</ResultCode><Result>true</Result><FileInfo><fileUrl>https://files.example/docs/minutes.docx</fileUrl><fileName>minutes.docx</fileName><Locked>false</Locked></FileInfo>"));
            // As OpenStorageFileTask leaves them after it checked the file out.
            var parameters = new OpenFileParameters { IsFileTypeForCheckOut = true, WasCheckedOut = true, AssociatedAppName = "Microsoft Word" };
            var handler = ActivityQueue.Run(_scope);
            var finished = new ManualResetEventSlim();
            handler.TaskFinished += task => finished.Set();
            FileActivityTask closeTask = null;
            CloseFileParameters closeParameters = null;
            handler.TaskStarted += task =>
            {
                // The first start is the close's; the undo check-out it leaves starts after it.
                if (closeTask == null)
                {
                    closeTask = task;
                    closeParameters = task.Item.Parameters as CloseFileParameters;
                }
            };
            // As OpenedFilesHandler makes the Word task (no window hooks off Windows); Run records
            // the opened file before it waits for the document's window.
            var wordTask = _scope.Resolve<MsWordOpenTask>(new TypedParameter(typeof(StorageItem), file), new TypedParameter(typeof(string), local),
                new TypedParameter(typeof(FileActivityItemParameters), parameters),
                new TypedParameter(typeof(ShellHookWindowHandler), null), new TypedParameter(typeof(WinEventHookHandler), null));
            _host.Db.AddOpenedFile(new OpenedFile { FileUrl = file.FileUrl, RelPath = @"Docs\minutes.docx", WasCheckedOut = true });

            // The end of Run once Word's window is gone.
            wordTask.FinishTask(local);

            Assert.True(SpinWait.SpinUntil(() => closeTask != null, TimeSpan.FromSeconds(10)));
            Assert.Equal("CloseStorageFileTask", closeTask.GetType().Name);
            Assert.Same(file, closeTask.Item.StorageItem);
            Assert.Equal(local, closeTask.Item.LocalPath);
            Assert.True(closeParameters.WasCheckedOut);
            Assert.Equal("Microsoft Word", closeParameters.AssociatedAppName);
            // The close of the unchanged document releases its check-out. (For a modified one it
            // asks its questions through Dispatcher.Invoke, which under Mono never returns; the
            // save with check-in it leaves then is run in the next test.) The job's end releases
            // the opened-file record.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(closeTask.Item.IsCompleted, closeTask.Item.ErrorMessage);
            Assert.Contains("https://files.example/docs/minutes.docx", _server.Requests.Single(r => r.Action == "UndoCheckOutFile").Text);
            Assert.False(_host.Db.ExistsOpenedFile(file.FileUrl));
        }

        [Fact]
        public void A_document_with_a_long_path_is_recorded_as_opened_under_its_own_relative_path()
        {
            var name = new string('n', 240) + ".txt";
            var local = LocalFile(name, "Notes.");
            var file = ProgramHost.File(name);
            // As OpenedFilesHandler makes the task of the default editor; the shell's window hook
            // (Windows only) is one that reports no window, so the wait for one ends after 10 s.
            var hooks = (ShellHookWindowHandler)FormatterServices.GetUninitializedObject(typeof(ShellHookWindowHandler));
            var task = _scope.Resolve<FileOpenTask>(new TypedParameter(typeof(StorageItem), file), new TypedParameter(typeof(string), local),
                new TypedParameter(typeof(FileActivityItemParameters), new OpenFileParameters()),
                new TypedParameter(typeof(ShellHookWindowHandler), hooks), new TypedParameter(typeof(WinEventHookHandler), null));

            var completed = new ManualResetEventSlim();
            task.Completed += t => completed.Set();

            task.Run();

            Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(Path.Combine("Docs", name), _host.Db.FindOneOpenedFileByUrl(file.FileUrl).RelPath);
        }

        [Fact]
        public void The_close_of_the_old_name_after_a_save_as_keeps_the_opened_file_record_of_the_new_name()
        {
            var local = LocalFile("notes.docx", "Notes.");
            var renamed = LocalFile("notes 2.docx", "Notes, saved under a new name.");
            var handler = ActivityQueue.Run(_scope);
            var finished = new ManualResetEventSlim();
            handler.TaskFinished += task => finished.Set();
            var wordTask = _scope.Resolve<MsWordOpenTask>(new TypedParameter(typeof(StorageItem), ProgramHost.File("notes.docx")), new TypedParameter(typeof(string), local),
                new TypedParameter(typeof(FileActivityItemParameters), new OpenFileParameters { AssociatedAppName = "Microsoft Word" }),
                new TypedParameter(typeof(ShellHookWindowHandler), null), new TypedParameter(typeof(WinEventHookHandler), null));
            // Word's window stays open under the new name (its hooks are Windows-only); the save as
            // is taken up as Word's and Excel's save-as handlers take it up.
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            ((Dictionary<IntPtr, OpenedFileWindowOptions>)typeof(FileOpenTask).GetProperty("FileWindowOptions", flags).GetValue(wordTask)).Add((IntPtr)1, new OpenedFileWindowOptions());
            var relPath = @"Docs\notes 2.docx";
            typeof(FileOpenTask).GetMethod("ProcessDocumentRename", flags).Invoke(wordTask, new object[] { "notes 2.docx", renamed, relPath, Configuration.Instance.GetSiteByRelativePath(relPath) });

            // The close job of the old name ends; the new document is still open.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(_host.Db.ExistsOpenedFile(wordTask.StorageItem.FileUrl));
        }

        [Fact]
        public void A_save_with_a_check_in_uploads_the_file_and_then_checks_it_in()
        {
            var content = Encoding.UTF8.GetBytes("Edited in Word.");
            var local = Path.Combine(_host.Uploads, "agenda.docx");
            File.WriteAllBytes(local, content);
            _server.On("storage.asmx", "GetFileInfo", Answer("GetFileInfo", "<ResultCode>-6</ResultCode><ErrorMessage>Not found</ErrorMessage>"))
                   .On("storage.asmx", "GetFileInfo", Answer("GetFileInfo", $"<ResultCode>0</ResultCode><Result><fileUrl>https://files.example/docs/agenda.docx</fileUrl><fileName>agenda.docx</fileName><fileSize>{content.Length}</fileSize></Result>"))
                   .OnPage("UploadStorageFile.ashx", LocalServer.Status(200))
                   .On("storage.asmx", "CheckInFile", Answer("CheckInFile",
                       "<ResultCode>0</ResultCode><Result>true</Result><FileInfo><fileUrl>https://files.example/docs/agenda.docx</fileUrl><fileName>agenda.docx</fileName><Locked>false</Locked></FileInfo>"));
            // The job CloseStorageFileTask leaves for a modified document it had checked out.
            var checkIn = new CheckInParameters { Notes = "Checked in from Microsoft Word", RetainCheckOut = false };
            var item = new FileActivityItem(ProgramHost.File("agenda.docx"))
            {
                LocalPath = local,
                Action = FileActivityAction.Save,
                Parameters = new SaveFileParameters { CheckInParameters = checkIn }
            };
            var handler = ActivityQueue.Run(_scope);
            var finished = new ManualResetEventSlim();
            handler.TaskFinished += task => finished.Set();

            handler.AddToQueue(item);

            Assert.True(finished.Wait(TimeSpan.FromSeconds(20)), item.Status.ToString());
            Assert.True(item.IsCompleted, item.ErrorMessage);
            Assert.Equal(content, _server.Requests.Single(r => r.Path.EndsWith("/UploadStorageFile.ashx")).Body);
            // The save left the check-in, with its parameters, as the item's next action.
            Assert.Equal(FileActivityAction.CheckIn, item.Action);
            Assert.Same(checkIn, item.Parameters);
            Assert.Contains("Checked in from Microsoft Word", _server.Requests.Single(r => r.Action == "CheckInFile").Text);
        }

        [Fact]
        public void An_open_that_fails_after_its_check_out_undoes_the_check_out_of_that_file()
        {
            _server.On("storage.asmx", "CheckOutFile", Answer("CheckOutFile",
                       "<ResultCode>0</ResultCode><Result>true</Result><FileInfo><fileUrl>https://files.example/docs/offer.docx</fileUrl><fileName>offer.docx</fileName><CheckedOutBy>jroe</CheckedOutBy><Locked>true</Locked></FileInfo>"))
                   .On("storage.asmx", "UndoCheckOutFile", Answer("UndoCheckOutFile",
                       "<ResultCode>0</ResultCode><Result>true</Result><FileInfo><fileUrl>https://files.example/docs/offer.docx</fileUrl><fileName>offer.docx</fileName><Locked>false</Locked></FileInfo>"))
                   .OnPage("DownloadStorageFile.ashx", LocalServer.Status(500));
            var item = new FileActivityItem(ProgramHost.File("offer.docx", 2048))
            {
                Action = FileActivityAction.Open,
                LocalPath = Path.Combine(_host.Root, "Docs", "offer.docx"),
                Parameters = new OpenFileParameters()
            };
            // A drive that keeps versions and checks files out.
            var drive = Configuration.Instance.Storages[0];
            drive.VersioningSupported = true;
            drive.CheckOutSupported = true;
            var handler = ActivityQueue.Run(_scope);
            var finished = new ManualResetEventSlim();
            handler.TaskFinished += task => finished.Set();

            handler.AddToQueue(item);

            Assert.True(finished.Wait(TimeSpan.FromSeconds(20)), item.Status.ToString());
            Assert.Equal(FileActivityStatus.Failed, item.Status);
            var undo = _server.Requests.Single(r => r.Action == "UndoCheckOutFile");
            Assert.Contains("https://files.example/docs/offer.docx", undo.Text);
            Assert.Contains(ProgramHost.StorageToken, undo.Text);
        }
    }
}
