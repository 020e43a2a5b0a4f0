/*
 * Sets up the share or manage-folder approval workflow dialog state. It starts with an empty
 * workflow item list and the All completion kind, then builds header and footer texts and tooltips
 * from localized strings. Commands come from the Autofac scope with this instance passed in as the
 * waitable view model. Initialization then runs in the background, and the apply button state is
 * worked out only after it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Commands.Workflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    public partial class ShareApprovalWorkflowWindowState : IWaitableViewModel, ICancelableViewModel
	{
        public ShareApprovalWorkflowWindowState(
            IView view,
            IList<object> storageItems,
            WorkflowType workflowType,
            WorkflowsSoapHandler workflowSoapHandler,
            ILifetimeScope resolver)
        {
            workflowItems = new List<WorkflowItemInfo>();
            completionKind = WorkflowCompletionType.All;

            _workflowSoapHandler = workflowSoapHandler;

			// Share wording is the default; only the ManageFolder branch below replaces all four
			// texts.
			HeaderText = $"{sStringShare} {sStringApprovalWorkflow}";
            FooterText = $"{sStringShare} {sStringWhen}";
            ShareApprovalWorkflowHeaderTooltip = $"{string.Format(sStringShareApprovalWorkflowHeaderTooltip, sStringShare, sStringWorkflowShareTooltip)}";
            ShareApprovalWorkflowFooterTooltip = $"{string.Format(sStringShareApprovalWorkflowFooterTooltip, sStringShare)}";

			View = view;
            // A null list leaves StorageItems unset, and Cast throws if any element is not a
            // StorageItem.
            if (storageItems != null)
                StorageItems = storageItems.Cast<StorageItem>().ToList();
            WorkflowType = workflowType;
            if (WorkflowType == WorkflowType.ManageFolder)
            {
                HeaderText = $"{sStringManageFolder} {sStringApprovalWorkflow}";
                FooterText = $"{sStringActivate} {sStringWhen}";
                ShareApprovalWorkflowHeaderTooltip = $"{string.Format(sStringShareApprovalWorkflowHeaderTooltip, sStringManageFolder, sStringWorkflowManageFolderTooltip)}";
                ShareApprovalWorkflowFooterTooltip = $"{string.Format(sStringShareApprovalWorkflowFooterTooltip, sStringManageFolder)}";
            }
            // The TypedParameter fills any IWaitableViewModel constructor parameter of the
            // resolved command with this instance.
            CreateWorkflowCommand = resolver.Resolve<CreateWorkflowCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
            StopWatchCommand = resolver.Resolve<StopWatchCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
            // Cancelling only raises the CancelTrigger flag.
            CancelDialogCommand = new DelegateCommand(_ => CancelTrigger = true);
            ApplyButtonEnabledCommand = new DelegateCommand(ApplyButtonEnabledCommandExecute);
            ExpandGroupChangedCommand = new DelegateCommand(ExpandGroupChangedExecute);

            // Runs on a thread-pool thread, so the constructor returns before Initialize
            // completes.
            Task.Run(async () =>
            {
                await Initialize(); //Wait for recipients and approvers to populate
                ApplyButtonEnabledCommandExecute(null);
            });
        }
    }
}
