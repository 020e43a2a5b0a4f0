/*
 * Loads a storage item's workflow approvers into Owners and handles the command that shows a
 * group's users for a selected grid row. DataInit takes one of two paths: for an item with a
 * workflow reference it fetches that workflow, keeping its approvers, the ids already chosen and
 * its completion type; otherwise it requests the approver list for the selected files. Each
 * approver becomes a row, and each group row is followed by one row per member. The group's check
 * state is then derived from its members. IsLoading stays true until the load ends, even if it
 * fails.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    public partial class ShareApprovalWorkflowWindowState : ICancelableViewModel, IWaitableViewModel
    {
        async void AddUserCommandExecute(object obj)
        {
            // Acts only when invoked through a routed event raised by a DataGrid; any other
            // argument is ignored.
            if (obj is RoutedEventArgs rea && rea.Source is DataGrid dg)
            {
 
                try
                {
                    await CreateShareWindowState.ShowUser4Group(dg.SelectedItem, Owners, this);
                }
                catch (Exception ex)
                {
                    // An async void method cannot be awaited, so an exception here would reach no
                    // caller; it is logged instead.
                    Logger.Error(ex, "Failed to show users for group.");
                }
                // Runs after success or a logged failure, so the apply button reflects whatever
                // Owners now holds.
                ApplyButtonEnabledCommandExecute(null); 
            }
        }

        private Task Initialize() => DataInit();

        async public Task DataInit()
        {
            WorkflowApproverInfo[] approvers = null;
            // Stays null on the approver-list path, so no member row starts checked there.
            int[] approverIds = null;
            IsLoading = true;
            try
            {
                List<ShareRecipientItem> recipsNew = new List<ShareRecipientItem>();

                if (StorageItem?.WorkflowReferenceId != null || StorageItem?.WorkflowPermissionReferenceId != null)
                {
                    // WorkflowReferenceId takes precedence when both references are set.
                    var workflowId = StorageItem.WorkflowReferenceId != null ? (int)StorageItem.WorkflowReferenceId : (int)StorageItem.WorkflowPermissionReferenceId;
                    var initResult = await Task.Run(() =>
                    {
                            return _workflowSoapHandler.GetWorkflowById(workflowId);
                    });
                    var workflowItem = initResult.Result;

                    approvers = initResult.Approvers;
                    // Ids recorded on the workflow; they decide which member rows start checked.
                    approverIds = workflowItem.Approvers;

                    CompletionType = workflowItem.CompletionType;
                    WorkflowInitInfo.Add(workflowItem);
                }
                else
                {

                    approvers = await Task.Run(() =>
                    {
                        return _workflowSoapHandler.GetApproverList(StorageItem.Root.StorageInfo.Name, StorageItems.Select(s => s.FileUrl).ToArray(), null);
                    });


                }

                foreach (var item in approvers)
                {
                    recipsNew.Add(BuildShareRecipientItem(item, approverIds));
                    if (item.IsGroup)
                    {
                        var grComments = new List<UserToShareExtended>();
                        foreach (var user in item.Users)//group
                        {
                            recipsNew.Add(BuildShareRecipientItem(user, approverIds, item));
                            // Also kept as the group's recipient cache, with the same checked
                            // state as the member row.
                            grComments.Add(new UserToShareExtended(new UserToShare()
                            {
                                Username = user.Name,
                                UserId = user.Id
                            })
                            {
                                GroupId = item.Id,
                                IsChecked = approverIds == null ? false : approverIds.Any(a => a == user.Id),
                            });
                        }

                        // Matches the group row, added just before its members, by comparing its
                        // user id with the group id.
                        var findGroupItem = recipsNew.FirstOrDefault(o => o.User.UserId == item.Id);
                        findGroupItem.RecipientsCache = grComments;
                        findGroupItem.User.IsShowMemebers = true;

                        var groupRecips = recipsNew?.Where(o => o.User.GroupId == item.Id);
                        var groupChecked = groupRecips?.Where(o => o.User.IsChecked == true);

                        // With three member rows, none checked gives false, all three gives true,
                        // and two gives null for a partly checked group.
                        if (groupChecked == null || groupChecked.Count() == 0)
                        {
                            findGroupItem.User.IsChecked = false;
                        }
                        else
                        {
                            if (groupRecips.Count() == groupChecked.Count())
                            {
                                findGroupItem.User.IsChecked = true;
                            }
                            else
                            {
                                findGroupItem.User.IsChecked = null;
                            }
                        }

                    }
                }
                Owners = new ObservableCollection<ShareRecipientItem>(recipsNew);
                recipsNew = null;
            }
            finally
            {
                // Resets in finally so the busy state clears even when a service call throws.
                IsLoading = false;
            }
        }
    }
}
