/*
 * Holds the window's bindable state as auto-properties, and PostSharp's NotifyPropertyChanged
 * aspect makes each setter raise a change notification so bound views refresh when a value is
 * assigned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Windows;
using System.Windows.Input;
using DorviVio.Desktop.Core;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;
using WorkflowApproverInfo = DorviVio.Windows.Common.EsShare2.WorkflowApproverInfo;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    /// <summary>
    /// UI 状态
    /// </summary>
    [NotifyPropertyChanged]
    public partial class ShareApprovalWorkflowWindowState : ICancelableViewModel, IWaitableViewModel
    {

        /// <summary>
        /// 状态图标得显示
        /// </summary>
        public bool StateIconVisibility { get; set; }










        /// <summary>
        /// 传入进来的要操作的文件或文件夹
        /// </summary>
        public List<StorageItem>? SelectedItems { get; set; }



        /// <summary>
        /// Starts null; item adds and removes raise collection notifications, while replacing the
        /// whole collection raises a property change.
        /// </summary>
        public ObservableCollection<WorkflowApproverInfo>? ExpandGroup { get; set; }

        /// <summary>
        /// A plain List raises nothing when changed in place, so assign a new list to notify
        /// bindings.
        /// </summary>
        public List<WorkflowItemInfo>? SelectedDurationIttem { get; set; }

        /// <summary>
        /// 默认为true,是是否是Create创建的判断，false为Edit编辑
        /// </summary>
        public bool? IsCreateShare { get; set; }
    }
}
