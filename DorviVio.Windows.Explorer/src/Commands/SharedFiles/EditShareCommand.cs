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
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using GalsaRio.Common.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
        /// one item, or the file of a shared item; an edited shared item with its recipients), owned
        /// by the app's window unless told not to, once a share approval workflow the files fall
        /// under is confirmed; the current folder is reloaded when it closes.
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

            CreateShareWindow window = null;
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                window = _resolver.Resolve<CreateShareWindow>();
                var state = window.ShareViewModel;
                if (state != null)
                {
                    state.Mode = Mode;
                    state.Files = new ObservableCollection<StorageItem>(items);
                    // An edited share opens with the recipients it has.
                    if (Mode == CreateShareWindowMode.Edit && parameter is SharedFileItem share)
                    {
                        state.LoadShareInfo(share);
                    }
                }
            });

            // Files shared under an approval workflow: the user confirms the request it sends first.
            if (window.ShareViewModel != null && !await ConfirmShareApprovalWorkflow(window.ShareViewModel, items))
            {
                return;
            }

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (!IsDontSetOwner)
                {
                    _application?.DispatchToView(v => window.Owner = v.Window);
                }

                window.ShowDialog();
            });

            FilesWindow?.RefreshCurrentFolder();
        }

        /// <summary>
        /// As the permissions window's command does for a managed folder: where the server has an
        /// approval workflow for sharing the files, its approvers are shown, and the warning the user
        /// accepts is kept on the window's state. False when the user declines or the server fails.
        /// </summary>
        private async Task<bool> ConfirmShareApprovalWorkflow(CreateShareWindowState state, List<StorageItem> items)
        {
            if (!(_parent?.IsSupportShareApproveWorkflow ?? false))
            {
                return true;
            }

            string[] filePaths = items.Select(i => i.FileUrl).ToArray();
            string storageName = SettingsBase<Configuration>.Instance.GetStorageNameByUrl(filePaths[0]);
            var workflowsSoapHandler = _resolver.Resolve<WorkflowsSoapHandler>();
            GetDocumentsShareWorkflowResult workflowsResult = await Task.Run(() => workflowsSoapHandler.GetDocumentsShareWorkflow(storageName, filePaths, WorkflowType.Approval, null));

            if (workflowsResult?.ErrorMessage != null)
            {
                state.View.ShowMessageBox(workflowsResult.ErrorMessage);
                return false;
            }

            if (workflowsResult?.Result != null)
            {
                MergedWorkflowInfo workflow = workflowsResult.Result;
                string approvers = " - " + string.Join(Environment.NewLine + " - ", workflow.Approvers.Select(a => a.Name));
                string warningContent = string.Format(sWarningShareApprovalRequest, sStringShare, Environment.NewLine, approvers, Environment.NewLine, workflow.CompletionType.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture));

                if (state.View.ShowMessageBox(warningContent, sStringShare + " " + sStringApprovalWorkflow, MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return false;
                }

                state.WarningShareApprovalRequest = warningContent;
            }

            return true;
        }
    }
}
