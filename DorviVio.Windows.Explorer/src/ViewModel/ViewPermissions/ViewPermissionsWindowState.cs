/*
 * Backs a window that shows who can access a folder, together with the folder's expiry, quota and
 * ownership details. The constructor stores the folder and starts loading without waiting for it.
 * Loading fetches the shared storages for the folder URL on a worker thread and keeps those whose
 * URL matches exactly. It adds one permission entry per recipient not already listed, then fills
 * the expiry, quota and summary strings. Two loading flags bracket the work, and exceptions end up
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using StorageAccess = DorviVio.Windows.Common.Provision.StorageAccess;

namespace DorviVio.Windows.Explorer.ViewModel.ViewPermissions;

/// <summary>
/// These attributes make property setters raise change notifications, so bindings see the loading
/// flags and strings as they are set.
/// </summary>
[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public class ViewPermissionsWindowState : ICancelableViewModel
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Covers the whole of Initialize, while IsLoadingPermissions covers only the fetch and build
    /// in CopyPermissionsFrom.
    /// </summary>
    public bool IsLoading { get; set; }
    public bool IsLoadingPermissions { get; set; }
    public bool CloseTrigger { get; set; }
    public FolderItem Folder { get; set; }
    public ObservableCollection<PermissionItem> PermissionsList { get; set; }

    public string PermissionsListString { get; private set; }
    public string MyPermissionString { get; private set; }
    public string DownloadString { get; private set; }
    public string WebEditString { get; private set; }
    public bool IsExpiry { get; set; }
    public bool IsQuota { get; set; }
    public DateTime ExpireAt { get; set; }
    public double QuotaUsed { get; set; }
    public int QuotaTotal { get; set; }

    /// <summary>
    /// Declared async void so the constructor can start it without awaiting, so failures are caught
    /// and logged here. If Folder or its URL is null or empty, nothing is fetched and the list
    /// stays empty.
    /// </summary>
    protected async void Initialize()
    {
        try
        {
            IsLoading = true;
            
            if (!string.IsNullOrEmpty(Folder?.FileUrl))
                await CopyPermissionsFrom(new CopyFromItem { Url = Folder.FileUrl });

        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to load permissions");
        }
        finally
        {
            IsLoading = false;
        }
    }
    
    public ViewPermissionsWindowState(FolderItem folderItem)
    {
        Folder = folderItem;
        // The list must exist before Initialize runs, because CopyPermissionsFrom reads and adds
        // to it.
        PermissionsList = new ObservableCollection<PermissionItem>();
        Initialize();
    }
    
    private async Task CopyPermissionsFrom(CopyFromItem copyFromItem)
    {
        
        try
        {
            IsLoadingPermissions = true;
            
            // The SOAP call and the wait on its Result both run off the calling thread. A null
            // result becomes an empty list.
            var listSharedExt = await Task.Run(() =>
            {
                // Trailing slashes and backslashes are trimmed on both sides, so "x/Docs/" matches
                // a storage URL of "x/Docs". Entries for other URLs are dropped.
                string copyFromUrl = copyFromItem.Url.TrimEnd('/', '\\');
                return ShareSoapHandler.Instance.GetSharedStorages(true, copyFromItem.Url, false)
                    .Result?.FindAll(s => copyFromUrl.Equals(s.StorageUrl.TrimEnd('/', '\\')));
            }) ?? new List<SharedStorageExtended>();
                
            // Initialize passes Folder.FileUrl, so there this is true.
            var isOriginal = copyFromItem.Url.Equals(Folder.FileUrl);
            
            foreach (var ssItem in listSharedExt)
            {
                // A recipient is skipped if an entry with the same display name or the same id is
                // already listed. A null name compares as an empty string.
                var p = PermissionsList.FirstOrDefault(p => (p.UserFullname ?? "").Equals(ssItem.RecipientName) || p.UserId == ssItem.RecipientId);
                if (p == null)
                {
                    // This writes the current user's full name into the fetched item itself, and
                    // the new entry then takes that name.
                    if (ssItem.RecipientType == SharedStorageRecipientType.UnknownUser || ssItem.RecipientType == SharedStorageRecipientType.AnonymousLink)
                    {
                        ssItem.RecipientName = ShareSoapHandler.Instance.UserFullName;
                    }

                    p = new PermissionItem
                    {
                        Permission = ssItem.GetStorageAccess(),
                        IsAllowDownload = ssItem.IsAllowDownload(),
                        IsAllowWebEdit = ssItem.IsAllowWebEdit(),
                        UserId = ssItem.RecipientId,
                        UserType = ManagedFoldersLoaderTask.SharedStorageRecipientTypeToRecipientType(ssItem.RecipientType),
                        UserFullname = ssItem.RecipientName
                    };

                    // Storage ids and initiator flags are kept only for the window's own folder.
                    if (isOriginal)
                    {
                        p.SharedStorageId = ssItem.SharedStorageId;
                        p.IsShareInitiator = ssItem.ShareInitiator;
                    }

                    PermissionsList.Add(p);
                }

            }

            // Expiry and quota come from the first matching entry only. For example, a used value
            // of 1.23456 becomes 1234.56, rounds to 1235, and ends as 1.235.
            if (isOriginal && listSharedExt.Count > 0)
            {
                var ssItem = listSharedExt[0];
                IsExpiry = !ssItem.NoExpiry;
                ExpireAt = ssItem.ExpiryAt.ToLocalTime();
                IsQuota = ssItem.Capacity > 0;
                QuotaUsed = Math.Round(ssItem.CapacityUsed * 1000) / 1000;
                // When Capacity is zero or negative, the total is 0.
                QuotaTotal = IsQuota ? ssItem.Capacity : 0;
            }

            string myUserFullname = ShareSoapHandler.Instance.UserFullName;
            RootItem root = Folder as RootItem;
            StorageInfo storageInfo = root?.StorageInfo;
            // The owner text comes from the root folder's storage info first. Otherwise it is the
            // first entry's Owners joined with " , ". Failing that, it is the names of entries
            // with Owner access joined with ", ".
            PermissionsListString = storageInfo?.SharedStorageOwner;
            
            if (string.IsNullOrEmpty(PermissionsListString))
            {
                //owners from shared storages
                if (listSharedExt.Count > 0 && listSharedExt[0].Owners != null)
                {
                    PermissionsListString = string.Join(" , ", listSharedExt[0].Owners);
                }
                //owners of folder
                else
                {
                    PermissionsListString = string.Join(", ", PermissionsList.ToList().FindAll(p => p.Permission == StorageAccess.Owner).ConvertAll(p => p.UserFullname));
                }
            }
            // Matched by full name, and null when the current user has no entry.
            MyPermissionString = PermissionsList.FirstOrDefault(p => (p.UserFullname ?? "").Equals(myUserFullname))?.Permission.ToString();
            // Only a RootItem supplies these strings; any other folder leaves them null.
            DownloadString = root?.DownloadString;
            WebEditString = root?.WebEditString;
            
        }
        finally
        {
            // The flag is cleared even when an exception escapes to Initialize, where it is
            // logged.
            IsLoadingPermissions = false;
        }
    }

    #region Implementation of ICancelableViewModel

    public bool IsCanCancel()
    {
        // Cancellation is reported as allowed in every state, including while loading.
        return true;
    }

    #endregion
}
