/*
 * Fills and edits the list of people who can access a shared folder, using data from the share
 * server. CopyPermissionsFrom fetches the shares of a chosen item's URL and adds recipients not
 * already listed. When that URL is the managed folder itself, it also loads that share's expiry,
 * quota, file-size limit and tags into the window's settings. OnGetMembersCommand expands or
 * collapses a group row by inserting or removing member rows directly under it, and caches the
 * members on the group item. All three methods make their server call inside Task.Run while
 * IsLoading is true, and a finally block resets IsLoading.
 */
using PostSharp.Patterns.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public partial class ManagePermissionsWindowState
    {
        private async Task CopyPermissionsFrom(CopyFromItem copyFromItem)
        {
            // The search text and copy-from selection are cleared before loading, so the picker
            // starts empty afterwards.
            IsLoading = true;
            AutoCompleteQuery = "";
            CopyPermissionsFromIndex = -1;
            try
            {
                // The blocking .Result runs on a pool thread, not the UI thread. A null reply
                // becomes an empty list, so the loops below simply do nothing.
                List<SharedStorageExtended> ssListExtended = await Task.Run(() => ShareSoapHandler.Instance.GetSharedStorages(false, copyFromItem.Url, false).Result ?? new List<SharedStorageExtended>());

                // When the source is the managed folder itself, rows describe shares that already
                // exist. They are marked not new and keep their storage and drive ids, and the
                // share initiator is let through too. From any other source, rows become new
                // grants with id 0 and an empty drive id.
                var overrideEx = copyFromItem.Url.Equals(((StorageItem)Folder).FileUrl);
                List<PermissionItem> list = new List<PermissionItem>();

                foreach (var ssItem in ssListExtended)
                {
                    // Allow the sharer in per folder share
                    if (!ssItem.ShareInitiator || overrideEx)
                    {
                        // Only recipients missing from the current list are collected and then
                        // added to it; rows already present stay as they are.
                        var sr = PermissionsList.FirstOrDefault(p => p.UserId == ssItem.RecipientId);
                        if (sr == null)
                        {
                            sr = new PermissionItem
                            {
                                Permission = ssItem.GetStorageAccess(),
                                IsAllowDownload = ssItem.IsAllowDownload(),
                                IsAllowWebEdit = ssItem.IsAllowWebEdit(),
                                UserId = ssItem.RecipientId,
                                UserFullname = ssItem.RecipientName,
                                Email = ssItem.RecipientEmail,
                                Mobile = ssItem.RecipientMobile,
                                UserType = ManagedFoldersLoaderTask.SharedStorageRecipientTypeToRecipientType(ssItem.RecipientType),
                                IsExternal = ssItem.RecipientType == SharedStorageRecipientType.CustomUrl ||
                                             ssItem.RecipientType == SharedStorageRecipientType.GenericUrl,
                                IsNew = !overrideEx,
                                IsUnderApproval = ssItem.IsUnderApproval,
                                SharedStorageId = overrideEx ? ssItem.SharedStorageId : 0,
                                SharedDriveId = overrideEx ? ssItem.DriveId : Guid.Empty,
                            };
                            if (overrideEx)
                            {
                                sr.SharedStorageId = ssItem.SharedStorageId;
                                // The initiator flag is recorded only for the folder's own shares,
                                // since initiators from other sources never reach this point.
                                sr.IsShareInitiator = ssItem.ShareInitiator;
                            }
                            list.Add(sr);
                        }
                    }

                }

                // Added to the list the window shows (and whose changes it follows).
                list.ForEach(PermissionsList.Add);

                // Initiator entries are dropped so the first remaining share supplies the
                // folder-wide settings below.
                ssListExtended.RemoveAll(x => x.ShareInitiator);
                if (overrideEx && ssListExtended.Count > 0)
                {
                    isEditMode = true;
                    var ssItem = ssListExtended[0];

                    IsExpiry = !ssItem.NoExpiry;
                    if (IsExpiry)
                    {
                        // The server value is converted to local time before it is shown.
                        ExpireAt = ssItem.ExpiryAt.ToLocalTime();
                    }

                    // A capacity of zero or less means no quota, and Quota is then forced to 0.
                    IsQuota = ssItem.Capacity > 0;
                    Quota = IsQuota ? ssItem.Capacity : 0;
                    IsAutoDelete = ssItem.AutoDelete;

                    IsCapacityUsedLoaded = true;
                    CapacityUsed = ssItem.CapacityUsedBytes;

                    IsFileSizeLimit = ssItem.FileSizeLimit > 0;
                    // The byte limit is shown in MB, or in GB when above 1024 MB. For example,
                    // 2147483648 bytes gives 2048 MB, which is shown as 2 GB. Exactly 1024 MB
                    // stays in MB.
                    MaxFileSize = ssItem.FileSizeLimit / (1024 * 1024);
                    IsFileSizeMesureGB = (MaxFileSize > 1024);
                    IsFileSizeMesureMB = !IsFileSizeMesureGB;
                    if (IsFileSizeMesureGB)
                        MaxFileSize = MaxFileSize / 1024;

                    if (ssItem.DocumentTags != null && ssItem.DocumentTags.Length > 0)
                    {
                        if (DocumentTagCategories != null)
                        {
                            foreach (var category in DocumentTagCategories)
                            {
                                // Only the first tag of each category is selected.
                                var _tag = ssItem.DocumentTags.FirstOrDefault(t => t.CategoryId == category.Id);
                                if (_tag != null)
                                {
                                    var tag = category.Tags.Find(t => t.Id == _tag.Id);
                                    // If the tag id is not in the category's list, IndexOf returns
                                    // -1 and nothing is selected.
                                    category.SelectedTagIndex = category.Tags.IndexOf(tag);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        public async void OnGetMembersCommand(object oSelectedItem)
        {
            // The as cast gives null for anything other than a PermissionItem.
            var selectedGroup = oSelectedItem as PermissionItem;
            if (selectedGroup.IsGroup)
            {
                List<UserToShareExtended> ls = null;
                // The index is taken before any rows are inserted or removed. All changes happen
                // below the group, so the group row stays at idx for the toggle at the end.
                int idx = PermissionsList.IndexOf(selectedGroup);
                if (selectedGroup.IsShowMemebers == false)
                {
                    if (selectedGroup.RecipientsCache == null || selectedGroup.RecipientsCache.Count == 0)
                    {
                        IsLoading = true;
                        try
                        {
                            ls = await Task.Run(() => ShareSoapHandler.Instance.GetUsersFromGroup(selectedGroup.UserId, false).Result);
                        }
                        finally
                        {
                            IsLoading = false;
                        }
                        ls = ls.Select(u =>
                        {
                            // Each member's id is set to the negated group id. The collapse branch
                            // uses this value to find and remove exactly this group's member rows.
                            u.UserId = -selectedGroup.UserId;
                            return u;
                        }).ToList();
                        selectedGroup.RecipientsCache = ls;
                    }
                    else
                    {
                        ls = selectedGroup.RecipientsCache;
                    }
                    // Each member is inserted at idx + 1, so the members end up directly under the
                    // group in reverse order of the list.
                    ls.ForEach(u => PermissionsList.Insert(idx + 1, new PermissionItem { UserId = u.UserId, UserFullname = u.Username, GroupName = selectedGroup.UserFullname }));
                }
                else
                {
                    PermissionsList.Where(u => u.UserId == -selectedGroup.UserId).ToList().ForEach(u => PermissionsList.Remove(u));
                }
                PermissionsList[idx].IsShowMemebers = !PermissionsList[idx].IsShowMemebers;

            }
        }

        public async void ResendPermissionEmailCommandaa(PermissionItem pItem)
        {
            IsLoading = true;
            try
            {
                // The resend covers only this row's shared storage id, under its drive id and the
                // folder URL.
                var result = await Task.Run(() => _manageApi.SharedStoragesResendEmails(pItem.SharedDriveId.ToString(), ((StorageItem)Folder).FileUrl, new int[] { pItem.SharedStorageId }));
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
