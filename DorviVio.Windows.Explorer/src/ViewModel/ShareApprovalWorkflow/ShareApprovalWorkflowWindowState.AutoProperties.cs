/*
 * Declares the bindable state of the share approval workflow window as auto-properties: header and
 * footer texts with their tooltips, the owner and approver collections, the window's commands, and
 * private fields for the view, the selected storage items and the workflow items. Each public
 * property carries PostSharp's [Child] attribute, which marks its value as a child of this object
 * in the class's aggregate model. The commands have private setters, so only members of this
 * partial class can assign them, while the texts and collections can be replaced from outside.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    public partial class ShareApprovalWorkflowWindowState : IWaitableViewModel, ICancelableViewModel
    {
        /// <summary>
        /// 标题文本
        /// </summary>
        [Child]
        public string HeaderText
        {
            get;
            set;
        }

        /// <summary>
        /// 页脚文本
        /// </summary>
        [Child]
        public string FooterText
        {
            get;
            set;
        }

        /// <summary>
        /// Workflow 窗口标题提示文本
        /// </summary>
        [Child]
        public string ShareApprovalWorkflowHeaderTooltip
        {
            get;
            set;
        }

        /// <summary>
        /// WorkflowFooterTooltip
        /// </summary>
        [Child]
        public string ShareApprovalWorkflowFooterTooltip
        {
            get;
            set;
        }

    
        /// <summary>
        /// Owner列表
        /// </summary>
        [Child]
        public ObservableCollection<ShareRecipientItem> Owners
        {
            // When items are added or removed, ObservableCollection raises CollectionChanged, so
            // bound lists update without the property being reassigned.
            get;
            set;
        }

        /// <summary>
        /// Approvers
        /// </summary>
        [Child]
        public ObservableCollection<WorkflowApproverInfo> Approvers
        {
            // Holds WorkflowApproverInfo entries, a different item type from the
            // ShareRecipientItem entries in Owners, so the two lists cannot share items.
            get;
            set;
        }


        /// <summary>
        /// 创建Workflow命令
        /// </summary>
        [Child]
        public ICommand CreateWorkflowCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 停止更新命令
        /// </summary>
        [Child]
        public ICommand StopWatchCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 取消命令
        /// </summary>
        [Child]
        public ICommand CancelDialogCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 应用命令
        /// </summary>
        [Child]
        public ICommand ApplyButtonEnabledCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 更新Options选项Expand状态命令
        /// </summary>
        [Child]
        public ICommand ExpandGroupChangedCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 视图实例
        /// </summary>
        private IView currentView;

        /// <summary>
        /// 选中的文件列表
        /// </summary>
        private List<StorageItem> storageItemList;

        /// <summary>
        /// 所有的Workflow信息
        /// </summary>
        private List<WorkflowItemInfo> workflowItems;

        /// <summary>
        /// Has no summary and no [Child] attribute; as a private bool it starts as false.
        /// </summary>
        private bool _isNested;


    }
}
