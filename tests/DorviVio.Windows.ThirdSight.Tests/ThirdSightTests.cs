using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.ThirdSight.Interfaces;
using DorviVio.Windows.ThirdSight.Messages;
using DorviVio.Windows.ThirdSight.ViewModel;
using Xunit;

namespace DorviVio.Windows.ThirdSight.Tests
{
    [Collection("ThirdSight")]
    public class ThirdSightTests
    {
        private readonly ThirdSightHost _host;

        public ThirdSightTests(ThirdSightHost host)
        {
            _host = host;
        }

        [Fact]
        public void AppLoadsTheModuleItsConfigListsWithItsStringsAndSection()
        {
            Assert.Contains(typeof(ThirdSightModule), _host.OptionalModules);

            // The dictionary merged into the application's resources is one the assembly holds.
            var source = Application.Current.Resources.MergedDictionaries.Last().Source.OriginalString;
            Assert.Equal("/DorviVio.Windows.ThirdSight;component/Resources/LocaleStrings.xaml", source);
            using (var stream = typeof(ThirdSightModule).Assembly.GetManifestResourceStream("DorviVio.Windows.ThirdSight.g.resources"))
            using (var resources = new ResourceReader(stream))
            {
                Assert.Contains("resources/localestrings.baml", resources.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            }

            // App.config's ThirdSight section, one instance for all its users.
            var config = _host.Container.Resolve<IThirdSightConfig>();
            Assert.True(config.IsEnabled);
            Assert.Same(config, _host.Container.Resolve<IThirdSightConfig>());
        }

        [Fact]
        public void SettingsSaveStoresTheChoiceTellsTheAppAndSavesTheHostPage()
        {
            var config = _host.Container.Resolve<IThirdSightConfig>();
            var hostChanged = true;
            var hostSaves = 0;
            var sent = new List<bool>();
            _host.Messenger.Register<ThirdSightSettingsChangeMessage>(this, m => sent.Add(m.IsEnabled));
            try
            {
                // As ThirdSightSettingsUC makes it around the debug page's save, cancel and changed state.
                var state = new ThirdSightSettingsState(new TestView(), _host.Messenger, config, () => hostSaves++, f => { }, () => hostChanged);
                Assert.True(state.IsAnyFieldsChanged);
                hostChanged = false;
                Assert.False(state.IsAnyFieldsChanged);

                state.IsThirdSightEnabled = false;
                Assert.True(state.IsAnyFieldsChanged);
                state.SaveCommand.Execute(null);

                Assert.False(config.IsEnabled);
                Assert.Equal(new[] { false }, sent);
                Assert.Equal(1, hostSaves);
                Assert.False(state.IsAnyFieldsChanged);
            }
            finally
            {
                _host.Messenger.Unregister(this);
                config.IsEnabled = true;
            }
        }

        [Fact]
        public void SettingsCancelAsksAndOnYesRestoresTheStoredChoice()
        {
            var view = new TestView { Answer = MessageBoxResult.No };
            var cancels = new List<bool>();
            var state = new ThirdSightSettingsState(view, _host.Messenger, _host.Container.Resolve<IThirdSightConfig>(), () => { }, cancels.Add, () => false);
            state.IsThirdSightEnabled = false;

            state.CancelCommand.Execute(null);
            Assert.False(state.IsThirdSightEnabled);
            Assert.Empty(cancels);

            view.Answer = MessageBoxResult.Yes;
            state.CancelCommand.Execute(null);
            Assert.True(state.IsThirdSightEnabled);
            Assert.Equal(new[] { true }, cancels);
            Assert.Equal(new[] { "Are you sure?", "Are you sure?" }, view.Messages);
        }

        [Fact]
        public void SendWithoutSelectedFilesAsksForOne()
        {
            var view = new TestView();
            var command = Command(view);
            _host.Queue.Clear();

            command.Execute(new List<object>());

            Assert.Equal(new[] { "Please select at least one file!" }, view.Messages);
            Assert.Empty(_host.Queue.QueueItems);
        }

        [Fact]
        public void SendDownloadsUnsyncedFilesAndHandsTheBatchOnOnceTheyFinish()
        {
            var view = new TestView();
            var command = Command(view);
            _host.Queue.Clear();
            var synced = File("synced.txt");
            var unsynced = File("unsynced.txt");
            _host.Db.AddSyncOptions(new SyncOptions { FileUrl = synced.FileUrl, IsSynced = true });
            var syncedCopy = Path.Combine(_host.Root, synced.RelativePath);
            System.IO.File.WriteAllText(syncedCopy, "synced copy");

            command.Execute(new List<object> { synced, unsynced });

            // Only the file that is not synced is downloaded, into a new folder of its own.
            var download = Assert.Single(_host.Queue.QueueItems);
            Assert.Same(unsynced, download.StorageItem);
            Assert.Equal(FileActivityAction.Download, download.Action);
            var folder = Path.GetDirectoryName(download.LocalPath);
            Assert.True(Directory.Exists(folder));
            try
            {
                download.Status = FileActivityStatus.Failed;

                Assert.Equal(new[] { "Not all files are successfuly downloaded!" }, view.Messages);
                var batch = Assert.IsType<MultiFileFileActivityItem>(_host.Queue.QueueItems.Last());
                Assert.Equal(FileActivityAction.Custom, batch.Action);
                Assert.Equal(folder, batch.LocalPath);
                Assert.Equal(new StorageItem[] { synced, unsynced }, batch.Files);
                Assert.Equal("Send to ThirdSight", batch.CustomAction.Description);

                // Run as the queue's CustomActionTask runs it: the synced file is copied from the
                // sync folder, the one whose download failed is missing.
                var e = Assert.Throws<FileNotFoundException>(() => batch.CustomAction.Action(batch));
                Assert.Equal(Path.Combine(folder, "unsynced.txt"), e.FileName);
                Assert.Equal("synced copy", System.IO.File.ReadAllText(Path.Combine(folder, "synced.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SendHandsTheBatchOnAtOnceWhenEveryFileIsSynced()
        {
            var command = Command(new TestView());
            _host.Queue.Clear();
            var synced = File("report.txt");
            _host.Db.AddSyncOptions(new SyncOptions { FileUrl = synced.FileUrl, IsSynced = true });

            command.Execute(new List<object> { synced });

            var batch = Assert.IsType<MultiFileFileActivityItem>(Assert.Single(_host.Queue.QueueItems));
            Assert.Equal(new StorageItem[] { synced }, batch.Files);
            Directory.Delete(batch.LocalPath, true);
        }

        [Fact]
        public void SendRefusesAFileNameLeadingOutOfItsFolder()
        {
            var command = Command(new TestView());
            _host.Queue.Clear();

            Assert.Throws<ArgumentException>(() => command.Execute(new List<object> { File(Path.Combine("..", "escaped.txt")) }));
            Assert.Empty(_host.Queue.QueueItems);
        }

        /// <summary>
        /// The command as ThirdSightUC gets it: through the window's ThirdSightState.
        /// </summary>
        private System.Windows.Input.ICommand Command(IView view)
        {
            return _host.Container.Resolve<ThirdSightState>(new TypedParameter(typeof(IView), view)).SendToThirdSightCommand;
        }

        private static FileItem File(string name)
        {
            return new FileItem(name) { FileUrl = "https://files.example/docs/" + name };
        }
    }
}
