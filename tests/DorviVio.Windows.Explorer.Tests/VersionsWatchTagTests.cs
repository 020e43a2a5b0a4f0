using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Commands.FileVersions;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Commands.TagDocuments;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.Explorer.ViewModel.FileWatch;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Tests;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity;
using DorviVio.Windows.ThirdSight.Tests;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Wpf.Utils.EnumerationExtension;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// Versions opened from the shell extension's menu, a watch reopened and changed, and a tag
    /// cleared: each through the view model and command the program makes, against the SOAP
    /// answerer on this machine (007's ProgramHost, signed in).
    /// </summary>
    [Collection("Program")]
    public class VersionsWatchTagTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public VersionsWatchTagTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// The app with no main window open: DispatchToView runs the action with no view, and what
        /// the action throws is logged and swallowed (App.DispatchToMainWindow).
        /// </summary>
        private class NoMainWindow : IApplication
        {
            public object FindResource(object resourceKey) => Application.Current.Resources[resourceKey];
            public void DispatchToView(Action<IView> action) => DispatchToView(false, null, action);
            public void DispatchToView(bool isCreateWindow, Action<IView> action) => DispatchToView(isCreateWindow, null, action);
            public void DispatchToView(bool isCreateWindow, StorageItem storageItem, Action<IView> action)
            {
                try
                {
                    action(null);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The versions window's controller without its window, which can't open here: it builds
        /// the window's scope and its view model as CreateWindow does, with a view in the window's
        /// place.
        /// </summary>
        private class WindowlessVersionsController : FileVersionsWindowController
        {
            private readonly ILifetimeScope _resolver;

            public static FileVersionsWindowState Opened;

            public WindowlessVersionsController(ILifetimeScope resolver, StorageItem fileItem, IMainWindowState parent) : base(resolver, fileItem, parent)
            {
                _resolver = resolver;
            }

            public override Window CreateWindow()
            {
                Opened = ResolveViewModel(_resolver.BeginLifetimeScope(builder =>
                {
                    CreateIocContainer(builder);
                    builder.RegisterInstance(new TestView()).As<IView>();
                }));
                return null;
            }

            public override void ShowWindow(bool isModal = false)
            {
            }
        }

        [Fact]
        public void The_shells_versions_message_opens_the_versions_of_its_file()
        {
            _server.On("dorviviomobile.asmx", "GetVersions", Ok("GetVersions",
                "<StorageVersionInfo><Version>1.0</Version><Size>10</Size></StorageVersionInfo><StorageVersionInfo><Version>2.0</Version><Size>12</Size></StorageVersionInfo>"));
            Application.Current.Resources["StringFileVersionsWindowTitle"] = "Versions of {0}";
            const string url = "https://files.example/docs/offer.docx";

            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<OpenedFilesHandler>();
                builder.RegisterType<FileActivityHandler>().As<IFileActivityHandler>();
                builder.RegisterTypes(typeof(FileVersionsWindowState), typeof(RestoreVersionCommand), typeof(DownloadVersionCommand), typeof(ShowVersionsCommand));
                builder.RegisterType<WindowlessVersionsController>().As<FileVersionsWindowController>();
            }))
            {
                // As App's ShowFileVersionsMessage handler resolves and runs it.
                var command = scope.Resolve<ShowVersionsCommand>(new TypedParameter(typeof(IView), null), new TypedParameter(typeof(IApplication), new NoMainWindow()));
                command.Execute(new List<object>(new[] { new StorageItem("offer.docx") { FileUrl = url } }));

                var state = WindowlessVersionsController.Opened;
                Assert.Equal(url, state.FileItem.FileUrl);
                Assert.True(SpinWait.SpinUntil(() => state.Versions.Count == 2, TimeSpan.FromSeconds(10)));
                Assert.Contains("offer.docx", _server.Requests.First(r => r.Action == "GetVersions").Text);
            }
        }

        /// <summary>
        /// The watch window's state for a watched file, as FileWatchWindow resolves it, with the
        /// watch actions' table of the app's resources (every action shown for files); the grid
        /// that binds WatchActions reads the whole list when told of it.
        /// </summary>
        private FileWatchWindowState ReopenWatch(ILifetimeScope scope, StorageItem file)
        {
            var explorer = typeof(App).Assembly;
            var actionType = explorer.GetType("DorviVio.Windows.Explorer.ViewModel.FileWatch.TrackChangesActionDescription", true);
            var typeType = explorer.GetType("DorviVio.Windows.Explorer.ViewModel.FileWatch.TrackChangesTypeDescription", true);
            var actions = Enum.GetValues(typeof(TrackChangesItemAction)).Cast<object>().ToArray();
            var types = Enum.GetValues(typeof(TrackChangesType)).Cast<object>().ToArray();
            var actionTable = Array.CreateInstance(actionType, actions.Length);
            var typeTable = Array.CreateInstance(typeType, types.Length);
            for (var i = 0; i < actions.Length; i++)
            {
                var d = Activator.CreateInstance(actionType, true);
                actionType.GetProperty("Action").SetValue(d, actions[i]);
                actionType.GetProperty("IsFile").SetValue(d, true);
                actionTable.SetValue(d, i);
            }
            for (var i = 0; i < types.Length; i++)
            {
                var d = Activator.CreateInstance(typeType, true);
                typeType.GetProperty("Type").SetValue(d, types[i]);
                typeTable.SetValue(d, i);
            }
            Application.Current.Resources["TrackChangesActions"] = actionTable;
            Application.Current.Resources["TrackChangesTypes"] = typeTable;

            var state = scope.Resolve<FileWatchWindowState>(new TypedParameter(typeof(IList<object>), new List<object> { file }),
                new TypedParameter(typeof(IView), new TestView()));
            EnumerationMember[] shown = null;
            ((INotifyPropertyChanged)state).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FileWatchWindowState.WatchActions))
                    shown = state.WatchActions.ToArray();
            };
            Assert.True(SpinWait.SpinUntil(() => shown != null && state.TrackTypes != null, TimeSpan.FromSeconds(10)));
            Assert.Equal(state.WatchActions, shown);
            return state;
        }

        private static string WatchOf(params string[] actions) => Ok("GetTrackChangesItem",
            "<Result><fileUrl>https://files.example/docs/plan.docx</fileUrl><fileName>plan.docx</fileName><TrackChangesItemId>42</TrackChangesItemId><Actions>" +
            string.Concat(actions.Select(a => $"<TrackChangesItemAction>{a}</TrackChangesItemAction>")) +
            "</Actions><NotificationType>Daily</NotificationType><TrackType>EverythingIsImportant</TrackType></Result>");

        [Fact]
        public void A_reopened_watch_ticks_exactly_the_servers_actions()
        {
            _server.On("TrackChanges.asmx", "GetTrackChangesItem", WatchOf("Modified", "ShareChanged"));
            var file = ProgramHost.File("plan.docx");
            file.TrackChangesReferenceId = 42;

            using (var scope = _host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(typeof(FileWatchWindowState), typeof(FileWatchCommand), typeof(StopWatchCommand))))
            {
                var state = ReopenWatch(scope, file);

                Assert.Equal(new object[] { TrackChangesItemAction.Modified, TrackChangesItemAction.ShareChanged },
                    state.WatchActions.Where(a => a.IsChecked).Select(a => a.Value));
                Assert.True(SpinWait.SpinUntil(() => state.IsWatchButtonEnabled, TimeSpan.FromSeconds(10)));
                Assert.Contains("<TrackChangesItemId>42</TrackChangesItemId>", _server.Requests.Single(r => r.Action == "GetTrackChangesItem").Text);
            }
        }

        [Fact]
        public void A_watch_whose_settings_the_server_refuses_tells_the_user()
        {
            _server.On("TrackChanges.asmx", "GetTrackChangesItem", Answer("GetTrackChangesItem", "<ResultCode>-6</ResultCode><ErrorMessage>Watch not found</ErrorMessage>"));
            var file = ProgramHost.File("plan.docx");
            file.TrackChangesReferenceId = 42;
            var view = new TestView();

            using (var scope = _host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(typeof(FileWatchWindowState), typeof(FileWatchCommand), typeof(StopWatchCommand))))
            {
                // As FileWatchWindow resolves it.
                scope.Resolve<FileWatchWindowState>(new TypedParameter(typeof(IList<object>), new List<object> { file }),
                    new TypedParameter(typeof(IView), view));

                Assert.True(SpinWait.SpinUntil(() => view.Messages.Count > 0, TimeSpan.FromSeconds(10)));
                Assert.Contains("Watch not found", view.Messages.Single());
            }
        }

        [Fact]
        public void Ticking_new_on_a_reopened_watch_sends_the_update()
        {
            _server.On("TrackChanges.asmx", "GetTrackChangesItem", WatchOf("Modified"))
                   .On("TrackChanges.asmx", "UpdateTrackChangesItems", Ok("UpdateTrackChangesItems", "<Result>true</Result>"));
            var file = ProgramHost.File("plan.docx");
            file.TrackChangesReferenceId = 42;

            using (var scope = _host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(typeof(FileWatchWindowState), typeof(FileWatchCommand), typeof(StopWatchCommand))))
            {
                var state = ReopenWatch(scope, file);
                // The user ticks New beside the watched Modified.
                foreach (var action in state.WatchActions)
                    action.IsChecked = TrackChangesItemAction.New.Equals(action.Value) || TrackChangesItemAction.Modified.Equals(action.Value);

                ((FileWatchCommand)state.FileWatchCommand).ExecuteAsync(state).Wait();

                var request = _server.Requests.Single(r => r.Action == "UpdateTrackChangesItems").Text;
                Assert.Contains("<TrackChangesItemAction>New</TrackChangesItemAction>", request);
                Assert.Contains("<TrackChangesItemAction>Modified</TrackChangesItemAction>", request);
                Assert.DoesNotContain("Unlocked", request);
                Assert.True(state.OkTrigger);
            }
        }

        /// <summary>
        /// A server of 9.2 whose sign-in succeeded, for the tag categories' load.
        /// </summary>
        private class SignedInServer : ILoginStatusProvider, IApiVersionProvider
        {
            public LoginFeaturesModel LoginFeatures => null;
            public ShareLoginStatus LoginStatus => ShareLoginStatus.Success;
            public bool IsV13 => false;
            public bool IsVersion_7_1_1() => true;
            public bool IsVersion_7_2_2() => true;
            public bool IsVersion_8_0_1() => true;
            public bool IsVersion_8_1_0() => true;
            public bool IsVersion_8_1_1() => true;
            public bool IsVersion_9_1_1() => true;
            public bool IsVersion_9_2_1() => false;
        }

        [Fact]
        public void Choosing_no_tag_clears_the_category_on_the_server()
        {
            _server.On("share.asmx", "GetDocumentTags", Ok("GetDocumentTags",
                "<Result><DocumentTagCategory><Id>3</Id><Name>Status</Name><IsMandatory>false</IsMandatory><Tags>" +
                "<DocumentTag><Id>11</Id><Name>Draft</Name><IsActive>true</IsActive><IsDefault>true</IsDefault><CategoryId>3</CategoryId></DocumentTag>" +
                "<DocumentTag><Id>12</Id><Name>Final</Name><IsActive>true</IsActive><IsDefault>false</IsDefault><CategoryId>3</CategoryId></DocumentTag>" +
                "</Tags></DocumentTagCategory><DocumentTagCategory><Id>4</Id><Name>Area</Name><IsMandatory>true</IsMandatory><Tags>" +
                "<DocumentTag><Id>21</Id><Name>Legal</Name><IsActive>true</IsActive><IsDefault>true</IsDefault><CategoryId>4</CategoryId></DocumentTag>" +
                "</Tags></DocumentTagCategory></Result>"))
                   .On("storage.asmx", "TagDocuments", Ok("TagDocuments", ""));
            // The table of the app's Generic.xaml that the queued item looks its description up in.
            Application.Current.Resources["FileActivitySyncActionDescriptions"] = new FileActivityTimerActionDescription[0];
            var queue = new SyncQueue();
            var signedIn = new SignedInServer();

            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<SyncCommonService>().SingleInstance();
                builder.RegisterTypes(typeof(LoadTagCategoriesTask), typeof(TagDocumentsWindowState), typeof(ApplyAllCommand));
                builder.RegisterInstance(new Messenger()).As<IMessenger>();
                builder.RegisterInstance(queue).As<IFileActivityHandler>();
                builder.RegisterInstance(signedIn).As<ILoginStatusProvider>().As<IApiVersionProvider>();
                builder.RegisterInstance(new TestView()).As<IView>();
            }))
            {
                // The tag categories as the sync service loads them at start: its task queued, then
                // run by the activity queue.
                var service = scope.Resolve<SyncCommonService>(new TypedParameter(typeof(ITimer), null), new TypedParameter(typeof(FileSystemWatcherService), null));
                service.RunLoadTagCategoriesTask();
                var item = queue.QueueItems.OfType<FileActivitySyncItem>().Single(i => i.TaskType == typeof(LoadTagCategoriesTask));
                ((FileActivityTask)scope.Resolve(item.TaskType, new TypedParameter(typeof(FileActivityItem), item))).ProcessMain();

                // As TagDocumentsWindow resolves its state for the file; the user picks "<No Tag>"
                // for Status and keeps Legal. The main window runs the file's update message.
                var file = ProgramHost.File("plan.docx");
                scope.Resolve<IMessenger>().Register<UpdateStorageItemMessage>(this, m => m.Action(m.StorageItem));
                var state = scope.Resolve<TagDocumentsWindowState>(new TypedParameter(typeof(IList<object>), new List<object> { file }),
                    new TypedParameter(typeof(IEnumerable<string>), null));
                var category = state.DocumentTagCategories.First();
                Assert.Equal("Draft", category.Tags[category.SelectedTagIndex].Title);
                category.SelectedTagIndex = category.Tags.FindIndex(t => t.Title == "<No Tag>");

                ((ApplyAllCommand)state.ApplyAllCommand).ExecuteAsync(state).Wait();

                var request = _server.Requests.Single(r => r.Action == "TagDocuments").Text;
                Assert.Contains("<ClearCategories><int>3</int></ClearCategories>", request);
                Assert.Contains("<TagIDs><int>21</int></TagIDs>", request);
                Assert.True(state.OkTrigger);
                Assert.Equal("Legal", file.Tags);
            }
        }
    }
}
