using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Windows;
using System.Windows.Input;
using DorviVio.Desktop.Core;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Base;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    /// <summary>
    /// UI 状态
    /// </summary>
    [NotifyPropertyChanged]
    public partial class ShareApprovalWorkflowWindowState : ICancelableViewModel, IWaitableViewModel
    {
        /// <summary>
        /// 窗口是否正在加载
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// 状态图标得显示
        /// </summary>
        public bool StateIconVisibility { get; set; }

        /// <summary>
        /// These commands have private setters, so only code in this partial class can assign them.
        /// The view binds to them and gets null until they are set.
        /// </summary>
        public ICommand StopWatchCommand { get; private set; }
        public ICommand CreateWorkflowCommand { get; private set; }

        /// <summary>
        /// 所有者的集合
        /// </summary>
        public ObservableCollection<ShareRecipientItem> Owners { get; set; }

        public ICommand ExpandGroupChangedCommand { get; private set; }

        /// <summary>
        /// 控制应用按钮禁用的命令
        /// </summary>
        public ICommand ApplyButtonEnabledCommand { get; private set; }

        /// <summary>
        /// 控制取消按钮禁用的命令
        /// </summary>
        public ICommand CancelDialogCommand { get; private set; }

        /// <summary>
        /// 工作流项的标题
        /// </summary>
        public string? FooterText { get; set; }

        /// <summary>
        /// Header text.
        /// </summary>
        public string? HeaderText { get; set; }

        /// <summary>
        /// 工作流初始化的数据
        /// </summary>
        public List<WorkflowItemInfo>? WorkflowInitInfo { get; set; }

        /// <summary>
        /// 审批的对象
        /// </summary>
        public ObservableCollection<WorkflowApproverInfo> Approvers { get; set; } = new ObservableCollection<WorkflowApproverInfo>();

        /// <summary>
        /// 传入进来的要操作的文件或文件夹
        /// </summary>
        public List<StorageItem>? SelectedItems { get; set; }

        /// <summary>
        /// This single item is kept apart from SelectedItems. Both are nullable, so callers must
        /// handle either one being unset.
        /// </summary>
        public StorageItem? StorageItem { get; set; }

        /// <summary>
        /// 完成类型
        /// //窗口是关闭还是Apply
        /// </summary>
        public WorkflowCompletionType CompletionType { get; set; }

        /// <summary>
        /// Unlike Approvers, which always starts as an empty collection, this may be null, so
        /// bindings to it must allow for that.
        /// </summary>
        public ObservableCollection<WorkflowApproverInfo>? ExpandGroup { get; set; }

        /// <summary>
        /// Holds WorkflowItemInfo entries of the same type as WorkflowInitInfo, and may be null.
        /// </summary>
        public List<WorkflowItemInfo>? SelectedDurationIttem { get; set; }

        /// <summary>
        /// 默认为true,是是否是Create创建的判断，false为Edit编辑
        /// </summary>
        public bool? IsCreateShare { get; set; }
        /// <summary>
        /// The NotifyPropertyChanged aspect raises a change notification on each assignment, so
        /// setting a tooltip here updates the view without extra code.
        /// </summary>
        public string? ShareApprovalWorkflowHeaderTooltip { get; set; }
        public string? ShareApprovalWorkflowFooterTooltip { get; set; }
    }
}
