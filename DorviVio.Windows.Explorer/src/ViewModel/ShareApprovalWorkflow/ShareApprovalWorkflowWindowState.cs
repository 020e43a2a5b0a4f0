/*
 * Holds the bindable state of a window that sets up a share approval workflow over a list of
 * storage items: the items, the workflow init info, the owner and approver collections, the
 * completion type, header and footer texts with tooltips, several flags and the commands. The
 * PostSharp and Fody PropertyChanged attributes weave change notification into the property
 * setters, so the view sees each new value. Several properties use backing fields whose names do
 * not match them (IsLoading reads and writes applyEnabledFlag, for example), so any change has to
 * follow the property-to-field mapping, not the field names. ExpandGroupChangedExecute copies this
 * instance's Approvers into whichever ShareApprovalWorkflowWindowState the view's window is bound
 * to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;
using WorkflowApproverInfo = DorviVio.Windows.Common.EsShare2.WorkflowApproverInfo;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class ShareApprovalWorkflowWindowState : ICancelableViewModel, IWaitableViewModel
    {
        /// <summary>
        /// One logger for the whole class, used by ExpandGroupChangedExecute to trace each approver
        /// it copies.
        /// </summary>
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private WorkflowsSoapHandler _workflowSoapHandler;
        /// <summary>
        /// Backs View. Its setter is private, so only this class assigns the view whose window
        /// ExpandGroupChangedExecute reads.
        /// </summary>
        private IView currentView;
        private List<StorageItem> storageItemList;
        private List<WorkflowItemInfo> workflowItems;

        /// <summary>
        /// Despite its name, this field backs IsLoading, and through it IsLoadingFiles and
        /// IsNotLoading.
        /// </summary>
        private bool applyEnabledFlag;
        /// <summary>
        /// Backs IsApplyButtonEnabled, which only this class can set.
        /// </summary>
        private bool anyoneCanApproveFlag;

        private string headerText;
        private string footerText;
        private string headerTooltip;
        private string footerTooltip;

        /// <summary>
        /// Backs OkTrigger.
        /// </summary>
        private bool isWorking;
        /// <summary>
        /// Backs CancelTrigger, so it starts false like the other close triggers.
        /// </summary>
        private bool approversLoaded;

        private ObservableCollection<ShareRecipientItem> ownerItems;
        private ObservableCollection<WorkflowApproverInfo> approverItems;

        /// <summary>
        /// Backs CompletionType.
        /// </summary>
        private WorkflowCompletionType completionKind;
        /// <summary>
        /// This is a public field, not a property, so the woven setter notification does not cover
        /// it and the view is not told when it changes.
        /// </summary>
        public WorkflowType WorkflowType;

        /// <summary>
        /// Backs IsAnyoneCanApproveEnabled, not IsLoading.
        /// </summary>
        private bool isLoading;

        private ICommand confirmCommand;
        /// <summary>
        /// Backs StopWatchCommand. In the same way, addRecipientCommand backs
        /// ApplyButtonEnabledCommand, so these command fields are matched by the property that uses
        /// them, not by their names.
        /// </summary>
        private ICommand addApproverCommand;
        private ICommand cancelCommand;
        private ICommand addRecipientCommand;
        private ICommand expandCommand;


        #region Static

        /// <summary>
        /// Each of these is expression-bodied, so every read calls its Get method again and nothing
        /// is cached.
        /// </summary>
        private static string sStringActivate        => GetActivateString();
        private static string sStringWhen            => GetWhenString();
        private static string sStringShare           => GetShareString();
        private static string sStringManageFolder    => GetManageFolderString();
        private static string sStringApprovalWorkflow => GetApprovalWorkflowString();
        private static string sStringShareApprovalWorkflowHeaderTooltip => GetHeaderTooltipString();
        private static string sStringShareApprovalWorkflowFooterTooltip => GetFooterTooltipString();
        private static string sStringWorkflowShareTooltip => GetWorkflowShareTooltipString();
        private static string sStringWorkflowManageFolderTooltip => GetWorkflowManageFolderTooltipString();

        #endregion


        #region Public Properties

        public IView View
        {
            get => currentView;
            private set => currentView = value;
        }


        public List<StorageItem> StorageItems
        {
            get => storageItemList;
            set => storageItemList = value;
        }


        /// <summary>
        /// The first of StorageItems; read-only with no setter to notify from, so it is kept out of
        /// the woven notification.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public StorageItem StorageItem => GetFirstStorageItem();


        public List<WorkflowItemInfo> WorkflowInitInfo
        {
            get => workflowItems;
            set => workflowItems = value;
        }


        /// <summary>
        /// IsLoadingFiles only forwards here, so setting either property sets the same flag, and
        /// IsNotLoading is its negation.
        /// </summary>
        public bool IsLoading
        {
            get => applyEnabledFlag;
            set => applyEnabledFlag = value;
        }


        public bool IsLoadingFiles
        {
            get => IsLoading;
            set => IsLoading = value;
        }


        public bool IsNotLoading => !IsLoading;


        public bool IsApplyButtonEnabled
        {
            get => anyoneCanApproveFlag;
            private set => anyoneCanApproveFlag = value;
        }

        /// <summary>
        /// True once at least one item has a TrackChangesReferenceId, and false when StorageItems
        /// is null or empty. For three items where only the second has an id, Any stops at the
        /// second item and returns true.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsStopButtonEnabled => StorageItems?.Any(s => s.TrackChangesReferenceId.HasValue) ?? false;


        public string HeaderText
        {
            get => headerText;
            set => headerText = value;
        }

        public string FooterText
        {
            get => footerText;
            set => footerText = value;
        }

        public string ShareApprovalWorkflowHeaderTooltip
        {
            get => headerTooltip;
            set => headerTooltip = value;
        }

        public string ShareApprovalWorkflowFooterTooltip
        {
            get => footerTooltip;
            set => footerTooltip = value;
        }

        public bool OkTrigger
        {
            get => isWorking;
            set => isWorking = value;
        }

        public bool CancelTrigger
        {
            get => approversLoaded;
            set => approversLoaded = value;
        }


        public ObservableCollection<ShareRecipientItem> Owners
        {
            get => ownerItems;
            set => ownerItems = value;
        }


        public ObservableCollection<WorkflowApproverInfo> Approvers
        {
            get => approverItems;
            set => approverItems = value;
        }


        public WorkflowCompletionType CompletionType
        {
            get => completionKind;
            set => completionKind = value;
        }


        public bool IsAnyoneCanApproveEnabled
        {
            get => isLoading;
            private set => isLoading = value;
        }
        

        public ICommand CreateWorkflowCommand
        {
            get => confirmCommand;
            private set => confirmCommand = value;
        }


        public ICommand StopWatchCommand
        {
            get => addApproverCommand;
            private set => addApproverCommand = value;
        }


        public ICommand CancelDialogCommand
        {
            get => cancelCommand;
            private set => cancelCommand = value;
        }


        public ICommand ApplyButtonEnabledCommand
        {
            get => addRecipientCommand;
            private set => addRecipientCommand = value;
        }


        public ICommand ExpandGroupChangedCommand
        {
            get => expandCommand;
            protected set => expandCommand = value;
        }


        #endregion


        /// <summary>
        /// Mirrors this instance's approvers into the window's bound state. The method is async
        /// void and its only await is on an already completed task, so all of its work runs
        /// synchronously before the caller continues.
        /// </summary>
        async void ExpandGroupChangedExecute(
            object obj)
        {
            // When no approver list has been assigned yet there is nothing to copy, and the target
            // list is left untouched.
            if (Approvers == null)
            {
                return;
            }

            // The cast yields null when the view is bound to some other type, and in that case
            // nothing is copied; the window bound to this very instance has nothing to mirror.
            var context = this.View?.Window?.DataContext as ShareApprovalWorkflowWindowState;

            if (context != null && context != this)
            {
                // Clearing first makes the target an exact copy in the same order instead of
                // appending duplicates. With two approvers here and five there, the target ends up
                // holding just these two.
                context.Approvers.Clear();

                foreach (var approver in this.Approvers)
                {
                    Logger.Debug($"ExpandGroupChangedExecute: approver.Name == {approver.Name}");

                    context.Approvers.Add(approver);
                }
            }


            // Completes at once. It only gives the async method something to await.
            await Task.CompletedTask;
        }

    }
}
