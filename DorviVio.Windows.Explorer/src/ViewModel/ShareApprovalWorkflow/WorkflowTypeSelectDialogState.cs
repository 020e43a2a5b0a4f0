using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using System.Windows;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    /// <summary>
    /// PostSharp injects change notification into the auto-property, so the interface refreshes
    /// when WorkflowType changes.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class WorkflowTypeSelectDialogState : CommonDialogState
    {
        /// <summary>
        /// The dialog starts with Wdss1 selected.
        /// </summary>
        public WorkflowType WorkflowType { get; set; } = WorkflowType.Wdss1;

        /// <summary>
        /// The dialog shows its own texts; OK takes the chosen type and Cancel drops it.
        /// </summary>
        public WorkflowTypeSelectDialogState(IView view) : base(view, null, null, MessageBoxButton.OKCancel, MessageBoxImage.None)
        {
        }
    }
}
