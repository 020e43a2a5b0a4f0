/*
 * Opens the manage-permissions window for a folder given either as a FolderItem or as a
 * SharedFileItem, from which a folder item is built. The window is resolved from the Autofac
 * scope, with the folder as its typed parameter. When the parent state supports share-approval
 * workflows, the folder's workflow is fetched over SOAP off the UI thread. An error message stops
 * the command. A returned workflow lists its approvers in a Yes/No warning that must be accepted
 * before the window opens, and the accepted text is stored on the window's view model.
 */
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using PostSharp.Patterns.Diagnostics;
using Autofac;
using System.Windows;
using System.Threading.Tasks;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using GalsaRio.Common.Config;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;
using System.Linq;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Interfaces;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowManagePermissionsCommand : PromptableCommand
    {
        private ILifetimeScope _resolver;
        private WorkflowsSoapHandler _workflowSoapHandler;

        /// <summary>
        /// Null when the view model is not an IMainWindowState, which turns the workflow check off.
        /// </summary>
        private readonly IMainWindowState _parent;

        /// <summary>
        /// Each of these properties looks up the application resource on every access; a missing or
        /// non-string resource gives null.
        /// </summary>
        private static string sWarningShareApprovalRequest => System.Windows.Application.Current.Resources["WarningShareApprovalRequest"] as string;

        private static string sStringManageFolder => System.Windows.Application.Current.Resources["StringManageFolder"] as string;

        private static string sStringApprovalWorkflow => System.Windows.Application.Current.Resources["StringApprovalWorkflow"] as string;

        public ShowManagePermissionsCommand(IApplication application, ILifetimeScope resolver, WorkflowsSoapHandler workflowsSoapHandler, IWaitableFilesViewModel viewModel) : base(application)
        {
            _resolver = resolver;
            _workflowSoapHandler = workflowsSoapHandler;
            _parent = viewModel as IMainWindowState;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and the window opens only after the
        /// workflow call returns.
        /// </summary>
        public override async void Execute(object parameter)
        {
            FolderItem path = parameter as FolderItem;

            if (path == null)
            {
                SharedFileItem sharedFile = parameter as SharedFileItem;

                if (sharedFile == null)
                {
                    return;
                }

                // A storage item is rebuilt from the URL, the folder flag and two fixed flags; the
                // explicit cast requires the result to be a FolderItem.
                path = (FolderItem)LoadContentHelper.BuildStorageItem(sharedFile.File.FileUrl, sharedFile.IsFolder, true, false);
            }

            // Autofac supplies the window's FolderItem constructor argument from the
            // TypedParameter and resolves its other dependencies from the scope.
            ManagePermissionsWindow wnd = _resolver.Resolve<ManagePermissionsWindow>(new TypedParameter(typeof(FolderItem), path));
            
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Messages below are shown through this view model's view, so the DataContext must be
            // a ManagePermissionsWindowState.
            ManagePermissionsWindowState viewModel = wnd.DataContext as ManagePermissionsWindowState;

            //If we're inside cloud and manage permissions , check for workflows.
            if (_parent?.IsSupportShareApproveWorkflow ?? false)
            {
                // The workflow query covers only this folder, and its storage name is looked up
                // from the URL in the configuration.
                string[] filePaths = new[] { path.FileUrl };
                string storageName = SettingsBase<Configuration>.Instance.GetStorageNameByUrl(path.FileUrl);

                // The SOAP call runs on the thread pool, so the UI thread is not blocked while the
                // command awaits it.
                GetDocumentsShareWorkflowResult workflowsResult = await Task.Run(() => _workflowSoapHandler.GetDocumentsShareWorkflow(storageName, filePaths, WorkflowType.ShareManageFolder, null));

                // Any error message ends the command without opening the window.
                if (workflowsResult?.ErrorMessage != null)
                {
                    viewModel.View.ShowMessageBox(workflowsResult?.ErrorMessage);
                    return;
                }
                

                if (workflowsResult?.Result != null && workflowsResult?.Result != null)
                {
                    MergedWorkflowInfo workflow = workflowsResult.Result;
                    var approvers = workflow.Approvers.Select(a => a.Name).ToList();
                    // The approvers become a bulleted block; approvers "A" and "B" give " - A", a
                    // new line, then " - B".
                    string aproversCount = " - " +  string.Join(Environment.NewLine + " - ", approvers);

                    // The placeholders, in order, are the manage-folder label, a new line, the
                    // approver block, a new line, and the completion type in upper case using
                    // invariant culture, so the text does not vary with the user's locale.
                    string warningContent = string.Format(sWarningShareApprovalRequest, sStringManageFolder, Environment.NewLine, aproversCount, Environment.NewLine,  workflow.CompletionType.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture));

                    var result = viewModel.View.ShowMessageBox(warningContent, sStringManageFolder + " " + sStringApprovalWorkflow, MessageBoxButton.YesNo);
                    // No ends the command without showing the window; Yes records the warning text
                    // on the view model before the window is shown.
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }
                    else
                    {                        
                        viewModel.WarningManageFolderApprovalRequest = warningContent;
                    }
                }
            }

            // The owner is set on the view's dispatcher so CenterOwner centres on it; ShowDialog
            // blocks until the window closes.
            Application.DispatchToView(v => wnd.Owner = v.Window);
            wnd.ShowDialog();
        }
    }
}
