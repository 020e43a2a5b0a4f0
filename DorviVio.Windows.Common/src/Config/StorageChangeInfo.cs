/*
 * Describes one change to a storage, such as a rename, together with its connection details,
 * capability flags, access and policy, and turns it into a StorageSettings record. ToString gives
 * a one-line summary that leaves out the user name and password. ToStorageSettings copies the
 * values across, building new policy and property objects instead of handing over the ones this
 * instance holds.
 */
using System;
using DorviVio.Windows.Common.Provision;

// ReSharper disable once CheckNamespace
namespace DorviVio.Windows.Common.Config
{
    /// <summary>
    /// Every property has a public setter and no checks, so values such as SyncDelay or
    /// DeltaSyncSizeLimit are taken exactly as given.
    /// </summary>
    public class StorageChangeInfo
    {
        /// <summary>
        /// String fields start empty rather than null, so ToString and ToStorageSettings see ""
        /// when nothing was assigned. SyncDelay starts at 5 instead of 0.
        /// </summary>
        private string fNewSiteName = String.Empty;
        private string fOldSiteName = String.Empty;
        private string fUrl = String.Empty;
        private string fUserName = String.Empty;
        private string fPassword = String.Empty;
        private int fSyncDelay = 5;
        private bool fUseAlterAuth;
        private StorageType fStorageType;
        private StorageChangeAction fAction;
        
        public int Id { get; set; }
        public Guid DriveId { get; set; }
        public Guid? ShareGuid { get; set; }
        public string NewSiteName { get { return fNewSiteName; } set { fNewSiteName = value; } }
        public string OldSiteName { get { return fOldSiteName; } set { fOldSiteName = value; } }
        public string Url { get { return fUrl; } set { fUrl = value; } }
        public string UserName { get { return fUserName; } set { fUserName = value; } }
        public string Password { get { return fPassword; } set { fPassword = value; } }
        public bool UseAlterAuth { get { return fUseAlterAuth; } set { fUseAlterAuth = value; } }
        public int SyncDelay { get { return fSyncDelay; } set { fSyncDelay = value; } }
        public StorageChangeAction Action { get { return fAction; } set { fAction = value; } }
        public StorageType StorageType { get { return fStorageType; } set { fStorageType = value; } }
        public bool IsProvisioned { get; set; }
        public bool IsCheckOutSupported { get; set; }
        public bool IsVersioningSupported { get; set; }
        public bool IsRecycleBinSupported { get; set; }
        public StorageAccess Access { get; set; }
        public bool IsAllowDownload { get; set; }
        public bool IsAllowWebEdit { get; set; }
        public bool IsShared { get; set; }
        public string SharedStorageOwner { get; set; }
        public bool IsUserPersonal { get; set; }
        public bool IsUserBackup { get; set; }
        public int StorageSpaceId { get; set; }
        public bool IsBackgroundOperationsRequired { get; set; }
        public bool IsDeltaSyncSupported { get; set; }
        public int DeltaSyncSizeLimit { get; set; }
        public DrivePolicySettings PolicySettings { get; set; }
        public UserStorageProperties UserStorageProperties { get; set; }
        public StorageProperties StorageProperties { get; set; }
        
        /// <summary>
        /// A Rename action adds the old name after the new one, for example "Action: Rename, Name:
        /// B (From - A), ...". Other actions show only the new name.
        /// </summary>
        public override string ToString()
        {
            // The placeholders {0} to {18} must stay in step with the 19 arguments below. A
            // placeholder with no matching argument throws FormatException.
            return String.Format("Action: {0}, Name: {1}" + (fAction == StorageChangeAction.Rename ? " (From - " + fOldSiteName + ")" : "") +
                            ", {2}: {3}, Id - {4}, IsShared - {5}, ShareGuid - {6}, SharedStorageOwner - {7}, UseAlterAuth - {8}, IsCheckOutSupported - {9}, " +
                            "IsVersioningSupported - {10}, IsRecycleBinSupported - {11}, IsUserPersonal - {12}, StorageSpaceId - {13}, Access - {14}, IsBackgroundOperationsRequired - {15}, " +
                            "IsDeltaSyncSupported - {16}, DeltaSyncSizeLimit - {17}, IsUserBackup - {18}", 
                fAction, fNewSiteName, fStorageType, fUrl, Id, IsShared, ShareGuid, SharedStorageOwner, UseAlterAuth, IsCheckOutSupported, 
                IsVersioningSupported, IsRecycleBinSupported, IsUserPersonal, StorageSpaceId, Access, IsBackgroundOperationsRequired, IsDeltaSyncSupported, 
                DeltaSyncSizeLimit, IsUserBackup);
        }

        /// <summary>
        /// Name and RemoteName both take NewSiteName, and OldSiteName, Action and SyncDelay are not
        /// carried over. PolicySettings must be non-null with a non-null OTPFormats, or the
        /// DrivePolicySettings copy constructor throws. UserStorageProperties goes to its
        /// constructor even when it is null, while StorageProperties is copied only when present
        /// and otherwise stays null.
        /// </summary>
        public StorageSettings ToStorageSettings()
        {
            return new StorageSettings()
            {
                Id = this.Id,
                DriveId = this.DriveId,
                ShareGuid = this.ShareGuid,
                Name = this.NewSiteName,
                RemoteName = this.NewSiteName,
                Url = this.Url,
                StorageType = this.StorageType,
                UseAlterAuth = this.UseAlterAuth,
                UserName = this.UserName,
                Password = this.Password,
                CheckOutSupported = this.IsCheckOutSupported,
                Access = this.Access,
                IsAllowDownload = this.IsAllowDownload,
                IsAllowWebEdit = this.IsAllowWebEdit,
                VersioningSupported = this.IsVersioningSupported,
                RecycleBinSupported = this.IsRecycleBinSupported,
                Provisioned = this.IsProvisioned,
                IsShared = this.IsShared,
                SharedStorageOwner = this.SharedStorageOwner,
                IsUserPersonal = this.IsUserPersonal,
                IsUserBackup = this.IsUserBackup,
                StorageSpaceId = this.StorageSpaceId,
                IsBackgroundOperationsRequired = this.IsBackgroundOperationsRequired,
                IsDeltaSyncSupported = this.IsDeltaSyncSupported,
                DeltaSyncSizeLimit = this.DeltaSyncSizeLimit,
                PolicySettings = new DrivePolicySettings(this.PolicySettings),
                UserStorageProperties = new UserStorageProperties(this.UserStorageProperties),
                StorageProperties = this.StorageProperties != null ? new StorageProperties(this.StorageProperties) : null
            };
        }
    }
}
