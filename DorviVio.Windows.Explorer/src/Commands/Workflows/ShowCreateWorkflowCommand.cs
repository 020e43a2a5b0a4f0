using Autofac;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands.Workflows
{
    public class ShowCreateWorkflowCommand : ICommand
    {
        private IView _view;
        private IMessenger _messenger;
        private ILifetimeScope _resolver;
        private Dispatcher _dispatcher;

        /// <summary>
        /// The CanExecute event is never raised.  As a result buttons bound to
        /// this command are always enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public ShowCreateWorkflowCommand(IView view, IMessenger messenger, Dispatcher dispatcher, ILifetimeScope resolver)
        {
            _view = view;
            _messenger = messenger;
            _dispatcher = dispatcher;
            _resolver = resolver;
        }

        /// <summary>
        /// Determines if the command can be executed.  Will always return True.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the Create Workflow Dialog
        /// </summary>
        /// <param name="parameter">Parameter must be a collection of <see cref="StorageItem"/> or a <see cref="WorkflowItemEx"/></param>
        [Log]
        public void Execute(object parameter)
        {
            // The parameter is either a list of storage items or a WorkflowItemEx; only the first
            // list element decides the workflow type. An empty list does nothing.
            IList<object> storageItems = parameter as IList<object>;
            WorkflowItemEx workflowItemEx = parameter as WorkflowItemEx;

            if (storageItems != null && storageItems.Count == 0)
            {
                return;
            }

            StorageItem storageItem = storageItems?[0] as StorageItem;

            // If this is an existing workflow item then pass in a collection of storage items owned by that workflow. 
            // Otherwise, just use what was passed to us - which better be a list of storage items for a new workflow.

            if (workflowItemEx != null)
            {
                // For an existing workflow the dialog gets a one-item list holding that workflow's
                // storage item, replacing any list passed in.
                storageItems = new List<object>();
                storageItems.Add(workflowItemEx.StorageItem);
            }

            // With a storage item, a permission reference means Permission and anything else
            // Approval; otherwise the type comes from the existing workflow, or stays null when
            // neither was given.
            WorkflowType? workflowType = storageItem == null ? workflowItemEx?.WorkflowItem.Type : (storageItem.WorkflowPermissionReferenceId != null ? WorkflowType.Permission : WorkflowType.Approval);

            // If both null and the storage item is neither part of a workflow nor permission then allow the user to select the permission
            if (workflowItemEx == null && storageItem != null && storageItem.WorkflowReferenceId == null && storageItem.WorkflowPermissionReferenceId == null)
            {
                // Starts as true, so only a Cancel result from the selection dialog stops the
                // workflow window from opening.
                bool? dlgResult = true;
                workflowType = WorkflowType.Approval;

                // The type selection dialog is created and shown on the dispatcher thread, and the
                // chosen type is read back after it closes.
                _dispatcher.Invoke(() =>
                {
                    WindowController<WorkflowTypeSelectDialog, WorkflowTypeSelectDialogState> controller = _resolver.Resolve<WindowController<WorkflowTypeSelectDialog, WorkflowTypeSelectDialogState>>();

                    // Set window to display
                    Window window = controller.CreateWindow();
                    window.Owner = _view.Window;

                    // Show dialog
                    MessageBoxResult result = controller.ShowDialog();

                    WorkflowTypeSelectDialogState viewModel = window.DataContext as WorkflowTypeSelectDialogState;

                    // The chosen type is taken even when the dialog is cancelled, but it is unused
                    // in that case.
                    workflowType = viewModel.WorkflowType;

                    if (MessageBoxResult.Cancel == result)
                    {
                        dlgResult = null;
                    }
                });

                if (dlgResult == true)
                {
                    ShareApprovalWorkflowWindow win = _resolver.Resolve<ShareApprovalWorkflowWindow>(new TypedParameter(typeof(IList<object>), storageItems), new TypedParameter(typeof(WorkflowType), workflowType));
                    win.Owner = _view.Window;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    // The folder is refreshed only when the dialog returns true, meaning accepted.
                    if (true == win.ShowDialog())
                    {
                        _messenger.Send(new RefreshCurrentFolderMessage());
                    }
                }
            }
            else
            {
                // Existing workflows, or items already tied to a workflow or permission, skip type
                // selection and open with the derived type.
                ShareApprovalWorkflowWindow win = _resolver.Resolve<ShareApprovalWorkflowWindow>(new TypedParameter(typeof(IList<object>), storageItems), new TypedParameter(typeof(WorkflowType), workflowType));
                win.Owner = _view.Window;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                if (true == win.ShowDialog())
                {
                    _messenger.Send(new RefreshCurrentFolderMessage());
                }
            }
        }
    }
}
