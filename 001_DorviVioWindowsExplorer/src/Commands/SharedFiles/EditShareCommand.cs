using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace DorviVio.Windows.Explorer.Commands.SharedFiles
{
    /// <summary>
    /// Holds the settings used when adding or editing a share: window mode, owner flag and the
    /// scope and application it was built with.
    /// </summary>
    public class EditShareCommand : WaitableFilesViewModelCommand
    {
        /// <summary>
        /// These strings are read from application resources on each access, so they follow the
        /// current resource dictionary.
        /// </summary>
        static string sWarningShareApprovalRequest => Application.Current.Resources["WarningShareApprovalRequest"] as string;

        static string sStringShare => Application.Current.Resources["StringShare"] as string;

        static string sStringApprovalWorkflow => Application.Current.Resources["StringApprovalWorkflow"] as string;
        public bool IsDontSetOwner { get; set; }
        public CreateShareWindowMode Mode { get; set; }

        private ILifetimeScope _resolver;
        private IApplication _application;

        private IMainWindowState _parent;

        public EditShareCommand(ILifetimeScope resolver, IApplication application, IWaitableFilesViewModel viewModel, CreateShareWindowMode mode) : base(viewModel)
        {
            _resolver = resolver;
            _application = application;
            // Null when the view model does not implement IMainWindowState.
            _parent = viewModel as IMainWindowState;
            Mode = mode;
        }

        /// <summary>
        /// Opens the share window, in this command's mode, for the storage items passed (a list,
        /// one item, or the file of a shared item), owned by the app's window unless told not to;
        /// the current folder is reloaded when it closes.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            var items = StorageItemsOf(parameter);
            if (parameter is SharedFileItem sharedFileItem && sharedFileItem.File != null)
            {
                items.Add(sharedFileItem.File);
            }

            if (items.Count == 0)
            {
                return;
            }

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var window = _resolver.Resolve<CreateShareWindow>();
                var state = window.ShareViewModel;
                if (state != null)
                {
                    state.Mode = Mode;
                    state.Files = new ObservableCollection<StorageItem>(items);
                }

                if (!IsDontSetOwner)
                {
                    _application?.DispatchToView(v => window.Owner = v.Window);
                }

                window.ShowDialog();
            });

            FilesWindow?.RefreshCurrentFolder();
        }
    }
}
