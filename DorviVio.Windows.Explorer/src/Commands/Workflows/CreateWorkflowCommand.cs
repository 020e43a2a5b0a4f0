/*
 * Saves approval-workflow settings from the dialog state. It collects the checked owners' ids and
 * the paths of the storage items. If there is no workflow yet, it creates one. Otherwise it
 * updates the first existing workflow only when its approvers or completion type changed, and uses
 * a result with ErrorCode 0 when nothing changed. On success it sets OkTrigger on the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Explorer.Commands.Workflows
{
    public class CreateWorkflowCommand: WaitableViewModelCommand
    {
        private WorkflowsSoapHandler _workflowSoapHandler;

        public event System.EventHandler CanExecuteChanged;

        public CreateWorkflowCommand(IWaitableViewModel filesWindow, WorkflowsSoapHandler workflowSoapHandler) : base(filesWindow)
        {
            _workflowSoapHandler = workflowSoapHandler;
        }
            
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            ShareApprovalWorkflowWindowState state = parameter as ShareApprovalWorkflowWindowState;
            if (state == null) return;

            // Taking absolute values and sorting makes the comparison with existing approvers
            // independent of order and sign, e.g. checked ids -7 and 3 give 3, 7. The query is
            // lazy and runs again each time it is enumerated.
            IOrderedEnumerable<int> approvers = state.Owners.Where(a => a.User.IsChecked == true).Select(o => (Math.Abs(o.User.UserId))).OrderBy(x => x);
            WorkflowCompletionType completionType = state.CompletionType;
            WorkflowType workflowType = state.WorkflowType;
            List<string> filesPaths = new List<string>();
            string folderPath;
            string newFolderPath = null;
            // Each item adds its folder path; newFolderPath keeps only the last item's value and
            // stays null when there are no items.
            foreach (var fsItem in state.StorageItems)
            {
                fsItem.GetStorageItemPath(out folderPath, out newFolderPath);
                filesPaths.Add(folderPath);
            }

            SoapResult result = null;
            // An empty WorkflowInitInfo means no workflow exists for these items yet.
            if (state.WorkflowInitInfo.Count < 1)
            {
                result = _workflowSoapHandler.CreateWorkflow(newFolderPath, filesPaths.ToArray(), approvers.ToArray(), completionType, workflowType);
            }
            else
            {
                // Only the first existing workflow is compared and updated.
                WorkflowItemInfo wi = state.WorkflowInitInfo[0];
                IOrderedEnumerable<int> existingApprovers = wi.Approvers.OrderBy(x => x);
                if (approvers.SequenceEqual(existingApprovers) == false || wi.CompletionType != completionType)
                {
                    var approversUpdateInfo = new WorkflowUpdateInfo() {WorkflowId = wi.WorkflowId, Approvers = approvers.ToArray(), CompletionType = completionType};
                    List<WorkflowUpdateInfo> updateInfo = new List<WorkflowUpdateInfo> {approversUpdateInfo};
                    result = _workflowSoapHandler.UpdateWorkflows(updateInfo.ToArray());
                }
                else
                {
                    // No server call is made when neither approvers nor completion type changed.
                    result = new SoapResult() {ErrorCode = 0}; 
                }
            }

            if (result?.IsSuccess == true)
            {
                // OkTrigger is set only when the result reports success.
                state.OkTrigger = true;
            }
        }
    }
}
