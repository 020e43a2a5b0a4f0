/*
 * Drives the approval-workflow window's approver selection. ApplyButtonEnabledCommandExecute
 * recomputes the apply and anyone-can-approve flags from the checked owners. When given a
 * recipient, it also keeps a group's tri-state check in step with its members in both directions.
 * BuildShareRecipientItem turns approver info into checkable recipient rows, pre-checking the
 * initial approver ids. InitializeAndApplyAsync runs Initialize before the first flag pass, so the
 * flags reflect loaded data. The rest are resource string lookups and private get/set pairs that
 * forward through private properties to backing fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    public partial class ShareApprovalWorkflowWindowState : ICancelableViewModel, IWaitableViewModel
    {
        private void ApplyButtonEnabledCommandExecute(object obj)
        {
            // Apply is enabled once at least one owner row, user or group, is checked; a null
            // Owners list gives false.
            IsApplyButtonEnabled = Owners?.Any(a => a.User.IsChecked == true) ?? false;
            // Anyone-can-approve needs more than one possible approver: two or more checked
            // individual users, or a checked group with over one cached member. With Owners null,
            // the lifted comparison null > 1 is false, so only the right side can decide.
            IsAnyoneCanApproveEnabled = (Owners?.Count(a => !a.User.IsGroup && a.User.IsChecked == true) > 1) || (Owners?.Any(a => a.User.IsGroup && a.User.IsChecked == true && a.RecipientsCache?.Count > 1) ?? false);

            if (obj is ShareRecipientItem recipItem)
            {
                // A recipient with a GroupId is a member row, so its change flows up to the owning
                // group row found by matching UserId.
                if (recipItem.User.GroupId.HasValue)
                {
                    var group = Owners?.FirstOrDefault(o => o.User.UserId == recipItem.User.GroupId.GetValueOrDefault());

                    // Mirrors the member's state into the group's cache; a null (indeterminate)
                    // member state is stored as unchecked.
                    group.RecipientsCache.FirstOrDefault(r => r.UserId == recipItem.User.UserId).IsChecked =
                        recipItem.User.IsChecked.GetValueOrDefault() == true;
                    var recipCountOfChecked = group.RecipientsCache.Where(u => u.IsChecked).Count();

                    Action thirdScenarioAction = () =>
                    {
                        group.User.IsChecked = null;
                    };

                    // Group state is derived from the cache count: with 3 members, 0 checked gives
                    // false, 3 checked gives true, and 2 checked falls through to null, the
                    // indeterminate state.
                    if (recipCountOfChecked == 0)
                    {
                        group.User.IsChecked = false;
                    }
                    else if (group.RecipientsCache.Count == recipCountOfChecked)
                    {
                        group.User.IsChecked = true;
                    }
                    else
                    {
                        thirdScenarioAction();
                    }
                }
                else if (recipItem.User.IsGroup)
                {
                    // A group row pushes its state down to every member row in Owners and to every
                    // cache entry, so a later member toggle recounts from matching data.
                    var userRecipients = Owners?.Where(
                        o => o.User.GroupId.GetValueOrDefault() == recipItem.User.UserId).ToList();
                    // A null group state counts as unchecked, so it propagates false to all
                    // members.
                    var currentState = recipItem.User.IsChecked.GetValueOrDefault() == true;
                    userRecipients.ForEach(u =>
                    {
                        u.User.IsChecked = currentState;
                    });

                    recipItem.RecipientsCache.ForEach(rc => rc.IsChecked = currentState);
                }
            }
        }

        /// <summary>
        /// Maps one approver to a recipient row. Passing parent makes it a member row whose GroupId
        /// is the parent's Id, which ApplyButtonEnabledCommandExecute uses to find its group. With
        /// approversInit null, the row starts unchecked and IsShowMemebers is false; otherwise the
        /// row is checked when its Id appears in the array.
        /// </summary>
        private ShareRecipientItem BuildShareRecipientItem(WorkflowApproverInfo item,
            int[] approversInit, WorkflowApproverInfo parent = null)
        {
            return new ShareRecipientItem()
            {
                User = new UserItem()
                {
                    UserId = item.Id,
                    GroupId = parent?.Id,
                    UserName = item.Name,
                    FullName = item.Name,
                    RecipientType = item.IsGroup ? RecipientType.Group : RecipientType.User,
                    IsChecked = approversInit?.Any(a => a == item.Id) ?? false,
                    IsShowMemebers = approversInit != null
                }
            };
        }

        /// <summary>
        /// Cancellation is never refused by this view model.
        /// </summary>
        public bool IsCanCancel()
        {
            return true;
        }

        private void CancelCommandExecute(object a)
        {
            // The command only raises CancelTrigger; nothing else is changed here.
            CancelTrigger = true;
        }

        private async Task InitializeAndApplyAsync()
        {
            await Initialize();
            // Passing null skips both propagation branches and only recomputes the two enable
            // flags against the freshly loaded owners.
            ApplyButtonEnabledCommandExecute(null);
        }

        private WorkflowApproverInfo[] LoadApproverList()
        {
            // Asks the workflow handler for approvers of every selected item, using the root
            // storage name of StorageItem and each FileUrl in StorageItems order; the third
            // argument is passed as null.
            return _workflowSoapHandler.GetApproverList(this.StorageItem.Root.StorageInfo.Name,
                StorageItems.Select(s => s.FileUrl).ToArray(), null);
        }

        private static string GetActivateString()
        {
            // Each string getter reads one key from the application resources; the as cast yields
            // null instead of throwing when the stored value is not a string.
            return Application.Current.Resources["StringActivate"] as string;
        }

        private static string GetWhenString()
        {
            return Application.Current.Resources["StringWhen"] as string;
        }

        private static string GetShareString()
        {
            return Application.Current.Resources["StringShare"] as string;
        }

        private static string GetManageFolderString()
        {
            return Application.Current.Resources["StringManageFolder"] as string;
        }

        private static string GetApprovalWorkflowString()
        {
            return Application.Current.Resources["StringApprovalWorkflow"] as string;
        }

        private static string GetHeaderTooltipString()
        {
            return Application.Current.Resources["StringShareApprovalWorkflowHeaderTooltip"] as string;
        }

        private static string GetFooterTooltipString()
        {
            return Application.Current.Resources["StringShareApprovalWorkflowFooterTooltip"] as string;
        }

        private static string GetWorkflowShareTooltipString()
        {
            return Application.Current.Resources["StringWorkflowShareTooltip"] as string;
        }

        private static string GetWorkflowManageFolderTooltipString()
        {
            return Application.Current.Resources["StringWorkflowManageFolderTooltip"] as string;
        }

        /// <summary>
        /// The get/set pairs below are thin forwards to private properties, which in turn wrap
        /// fields; they add no change notification or validation.
        /// </summary>
        private IView GetView()
        {
            return CurrentView;
        }

        private void SetView(IView value)
        {
            CurrentView = value;
        }

        private List<StorageItem> GetStorageItemList()
        {
            return StorageItemList;
        }

        private void SetStorageItemList(List<StorageItem> value)
        {
            StorageItemList = value;
        }

        private StorageItem GetFirstStorageItem()
        {
            // Returns null when StorageItems is null; First throws if the sequence is empty.
            return StorageItems?.First();
        }

        private List<WorkflowItemInfo> GetWorkflowItemList()
        {
            return WorkflowItemList;
        }

        private void SetWorkflowItemList(List<WorkflowItemInfo> value)
        {
            WorkflowItemList = value;
        }

        private string GetTitleText()
        {
            return TitleText;
        }

        private void SetTitleText(string value)
        {
            TitleText = value;
        }

        private string GetSubtitleText()
        {
            return SubtitleText;
        }

        private void SetSubtitleText(string value)
        {
            SubtitleText = value;
        }

        private string GetStatusText()
        {
            return StatusText;
        }

        private void SetStatusText(string value)
        {
            StatusText = value;
        }

        private string GetHintText()
        {
            return HintText;
        }

        private void SetHintText(string value)
        {
            HintText = value;
        }

        private ObservableCollection<ShareRecipientItem> GetRecipientItems()
        {
            return Recipients;
        }

        private void SetRecipientItems(ObservableCollection<ShareRecipientItem> value)
        {
            Recipients = value;
        }

        private ObservableCollection<WorkflowApproverInfo> GetApproverInfos()
        {
            return Approvers2;
        }

        private void SetApproverInfos(ObservableCollection<WorkflowApproverInfo> value)
        {
            Approvers2 = value;
        }

        /// <summary>
        /// The apply pair reads and writes ConfirmCommand.
        /// </summary>
        private ICommand GetApplyCommand()
        {
            return ConfirmCommand;
        }

        private void SetApplyCommand(ICommand value)
        {
            ConfirmCommand = value;
        }

        /// <summary>
        /// The remaining command pairs map to fields that do not match their names: cancel uses
        /// AddApproverCommand, approve uses RemoveApproverCommand, close uses AddRecipientCommand
        /// and manage uses RemoveRecipientCommand.
        /// </summary>
        private ICommand GetCancelCommand()
        {
            return AddApproverCommand;
        }

        private void SetCancelCommand(ICommand value)
        {
            AddApproverCommand = value;
        }

        private ICommand GetApproveCommand()
        {
            return RemoveApproverCommand;
        }

        private void SetApproveCommand(ICommand value)
        {
            RemoveApproverCommand = value;
        }

        private ICommand GetCloseCommand()
        {
            return AddRecipientCommand;
        }

        private void SetCloseCommand(ICommand value)
        {
            AddRecipientCommand = value;
        }

        private ICommand GetManageCommand()
        {
            return RemoveRecipientCommand;
        }

        private void SetManageCommand(ICommand value)
        {
            RemoveRecipientCommand = value;
        }

        /// <summary>
        /// Each private property gives the accessor methods a single place to reach its backing
        /// field.
        /// </summary>
        private IView CurrentView
        {
            get { return currentView; }
            set { currentView = value; }
        }

        private List<StorageItem> StorageItemList
        {
            get { return storageItemList; }
            set { storageItemList = value; }
        }

        private List<WorkflowItemInfo> WorkflowItemList
        {
            get { return workflowItems; }
            set { workflowItems = value; }
        }

        /// <summary>
        /// ApplyEnabledFlag and AnyoneCanApproveFlag wrap fields of their own; nothing in this part
        /// reads or sets them.
        /// </summary>
        private bool ApplyEnabledFlag
        {
            get { return applyEnabledFlag; }
            set { applyEnabledFlag = value; }
        }

        private bool AnyoneCanApproveFlag
        {
            get { return anyoneCanApproveFlag; }
            set { anyoneCanApproveFlag = value; }
        }

        /// <summary>
        /// The text properties map to header and footer fields: Title to headerText, Subtitle to
        /// footerText, Status to headerTooltip and Hint to footerTooltip.
        /// </summary>
        private string TitleText
        {
            get { return headerText; }
            set { headerText = value; }
        }

        private string SubtitleText
        {
            get { return footerText; }
            set { footerText = value; }
        }

        private string StatusText
        {
            get { return headerTooltip; }
            set { headerTooltip = value; }
        }

        private string HintText
        {
            get { return footerTooltip; }
            set { footerTooltip = value; }
        }

        // Backing members the pieces of this class read and write (declared nowhere else).
        private ICommand AddApproverCommand;
        private ICommand AddRecipientCommand;
        /// <summary>
        /// Approvers2 holds the approver infos exposed through GetApproverInfos and
        /// SetApproverInfos.
        /// </summary>
        private ObservableCollection<WorkflowApproverInfo> Approvers2;
        private ICommand ConfirmCommand;
        /// <summary>
        /// Recipients holds the rows exposed through GetRecipientItems and SetRecipientItems.
        /// </summary>
        private ObservableCollection<ShareRecipientItem> Recipients;
        private ICommand RemoveApproverCommand;
        private ICommand RemoveRecipientCommand;
    }
}
