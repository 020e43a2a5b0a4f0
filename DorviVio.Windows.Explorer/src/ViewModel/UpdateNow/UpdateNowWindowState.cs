/*
 * Holds the state behind an update prompt window: the offered version and release notes, a command
 * that passes them to the injected update command, and a close flag set once the update starts.
 * The constructor copies the given UpdateInfo and subscribes to UpdateAvailableMessage, so later
 * announcements overwrite that copy's fields in place. Cancelling is always allowed.
 */
namespace DorviVio.Windows.Explorer.ViewModel.UpdateNow {
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Messaging;
    using DorviVio.Windows.Explorer.Commands.Settings;
    using DorviVio.Windows.Explorer.Interfaces;
    using DorviVio.Windows.FileActivity.ViewModel.Update;
    using DorviVio.Windows.Sync.Messages;
    using GalsaRio.Common.Wpf.Commands;
    using PostSharp.Patterns.Model;
    using PropertyChanged;

    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class UpdateNowWindowState : ICancelableViewModel, ICloseableViewModel {
        private readonly IMessenger _messenger;

        private bool _closeTrigger;
        /// <summary>
        /// The constructor replaces this default instance, which carries a zero Version.
        /// </summary>
        private UpdateInfo _updateInfo = new UpdateInfo() {
                                                              Version = new System.Version()
                                                          };
        private UpdateNowCommand _updateNowCommand;

        public bool CloseTrigger {
            get => _closeTrigger;
            set => _closeTrigger = value;
        }
        public IView View { get; private set; }


        public UpdateNowWindowState(IView view,
                                       IMessenger messenger,
                                       UpdateNowCommand updateNowCommand,
                                       UpdateInfo updateInfo) {
            View = view;
            // A copy is made because the message handler writes into UpdateInfo's fields, and this
            // keeps those writes off the caller's object.
            _updateInfo = new UpdateInfo {
                                            Version = updateInfo.Version,
                                            ReleaseNotes = updateInfo.ReleaseNotes,
                                            UpdateUrl = updateInfo.UpdateUrl
                                        };
            _messenger = messenger;
            _messenger.Register<UpdateAvailableMessage>(this, UpdateAvailableMessageHandler);
            _updateNowCommand = updateNowCommand;
            UpdateNowCommand = new DelegateCommand(UpdateNow);
        }

        private void UpdateAvailableMessageHandler(UpdateAvailableMessage message) {
            // Fields are set on the existing instance, so the UpdateInfo reference stays the same
            // and the derived properties below read the new values.
            UpdateInfo.Version = message.Version;
            UpdateInfo.ReleaseNotes = message.ReleaseNotes;
            UpdateInfo.UpdateUrl = message.UpdateUrl;
        }

        public UpdateInfo UpdateInfo {
            get => _updateInfo;
        }
        /// <summary>
        /// The ?. only covers a null UpdateInfo, so Version must be non-null here.
        /// </summary>
        public string VersionString => UpdateInfo?.Version.ToString();
        public string ReleaseNotes => UpdateInfo?.ReleaseNotes;
        public ICommand UpdateNowCommand { get; private set; }

        private void UpdateNow() {
            _updateNowCommand.Execute(UpdateInfo);
            // Set after Execute, so the close flag is raised only once the update command has been
            // handed the current info.
            CloseTrigger = true;
        }
        
        public bool IsCanCancel() {
            return true;
        }
    }
}
