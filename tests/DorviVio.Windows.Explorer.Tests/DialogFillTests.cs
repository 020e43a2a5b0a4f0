using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileWatch;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.ThirdSight.Tests;
using GalsaRio.Common.Wpf.Utils.EnumerationExtension;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// What a dialog's bindings read of its view model, made as the window makes it, when the view
    /// model fills its lists after the window has opened; against the SOAP answerer on this machine
    /// (007's ProgramHost, signed in).
    /// </summary>
    [Collection("Program")]
    public class DialogFillTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public DialogFillTests(ProgramHost host)
        {
            host.SignIn(_server);
            // The watch window's state and commands, as ExplorerModule registers them.
            _scope = host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(typeof(FileWatchWindowState), typeof(FileWatchCommand), typeof(StopWatchCommand)));
            // The watch tables of the app's Generic.xaml (their texts left out): the file actions
            // are all but New and ManageChanged.
            var resources = System.Windows.Application.Current.Resources;
            _saved = Tables.ToDictionary(k => k, k => resources[k]);
            resources["TrackChangesActions"] = Table<TrackChangesItemAction>("TrackChangesActionDescription", "Action",
                (entry, action) => entry.GetType().GetProperty("IsFile").SetValue(entry, action != TrackChangesItemAction.New && action != TrackChangesItemAction.ManageChanged));
            resources["TrackChangesTypes"] = Table<TrackChangesType>("TrackChangesTypeDescription", "Type", (entry, type) => { });
        }

        private static readonly string[] Tables = { "TrackChangesActions", "TrackChangesTypes" };
        private readonly Dictionary<string, object> _saved;

        // One entry of the watch window's description type per member of the enumeration.
        private static Array Table<TEnum>(string typeName, string property, Action<object, TEnum> fill)
        {
            var type = typeof(App).Assembly.GetType(typeof(FileWatchWindowState).Namespace + "." + typeName);
            var values = Enum.GetValues(typeof(TEnum));
            var table = Array.CreateInstance(type, values.Length);
            for (var i = 0; i < values.Length; i++)
            {
                var entry = Activator.CreateInstance(type, true);
                type.GetProperty(property).SetValue(entry, values.GetValue(i));
                fill(entry, (TEnum)values.GetValue(i));
                table.SetValue(entry, i);
            }
            return table;
        }

        public void Dispose()
        {
            foreach (var key in Tables)
                System.Windows.Application.Current.Resources[key] = _saved[key];
            _scope.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// The watch window's grid binds WatchActions, which the state sets once the file's watch is
        /// loaded: when told of it the grid reads the file's four actions, the watched one ticked,
        /// so the Watch button is on.
        /// </summary>
        [Fact]
        public void TheWatchWindowsGridShowsTheActionsOfTheWatchLoadedAfterItOpens()
        {
            _server.On("TrackChanges.asmx", "GetTrackChangesItem", $"<GetTrackChangesItemResponse{Tempuri}><GetTrackChangesItemResult><ResultCode>0</ResultCode><Result>" +
                "<fileUrl>https://files.example/docs/plan.docx</fileUrl><TrackChangesItemId>7</TrackChangesItemId><Actions><TrackChangesItemAction>Modified</TrackChangesItemAction></Actions>" +
                "<NotificationType>Daily</NotificationType><TrackType>SomeoneElseChange</TrackType></Result></GetTrackChangesItemResult></GetTrackChangesItemResponse>");
            var file = ProgramHost.File("plan.docx");
            file.TrackChangesReferenceId = 7;

            // As FileWatchWindow resolves it; the watch loads in the background.
            var state = _scope.Resolve<FileWatchWindowState>(new TypedParameter(typeof(IView), new TestView()), new TypedParameter(typeof(IList<object>), new List<object> { file }));
            // What the grid's binding does: it reads the list's rows on each notice.
            EnumerationMember[] shown = null;
            ((INotifyPropertyChanged)state).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FileWatchWindowState.WatchActions))
                    shown = state.WatchActions.ToArray();
            };

            Assert.True(SpinWait.SpinUntil(() => state.IsWatchButtonEnabled, TimeSpan.FromSeconds(10)));
            Assert.Equal(new object[] { TrackChangesItemAction.Modified, TrackChangesItemAction.Deleted, TrackChangesItemAction.Unlocked, TrackChangesItemAction.ShareChanged },
                shown.Select(a => a.Value));
            Assert.True(shown.Single(a => (TrackChangesItemAction)a.Value == TrackChangesItemAction.Modified).IsChecked);
        }
    }
}
