using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    /// <summary>
    /// PostSharp injects change notification into the auto-property, so the interface refreshes
    /// when WorkflowType changes.
    /// </summary>
    [NotifyPropertyChanged]
    public class WorkflowTypeSelectDialogState : CommonDialogState
    {
        /// <summary>
        /// The dialog starts with Wdss1 selected.
        /// </summary>
        public WorkflowType WorkflowType { get; set; } = WorkflowType.Wdss1;
    }
}
