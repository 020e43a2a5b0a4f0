/*
 * Holds one recipient's row in a share's permission list: identity, access level, download and
 * web-edit flags, and recipient kind. The enable flags are computed from Permission,
 * IsShareInitiator and IsExternal. Reading them also adjusts the matching allow flags, so a
 * binding that reads IsDownloadEnabled or IsWebEditEnabled keeps those allow values in line with
 * the access level. Kind flags derive from UserType and IsExternal, and UsernameForSorting builds
 * a sort key that prefixes GroupName when UserId is negative.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Provision;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using StorageAccess = DorviVio.Windows.Common.Provision.StorageAccess;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    /// <summary>
    /// Both attributes come from property-change weaving libraries, so the plain setters below
    /// raise change notifications without hand-written code.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class PermissionItem
    {
        public int UserId { get; set; }
        public RecipientType UserType { get; set; }

        #region Fullname
        public string UserFullname
        {
            get
            {
                return _userFullname;
            }
            set
            {
                _userFullname = value;
            }
        }
        private string _userFullname;
        #endregion

        #region Email
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
            }
        }
        private string _email;
        #endregion

        #region Mobile
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                _mobile = value;
            }
        }
        private string _mobile;
        #endregion

        public Guid SharedDriveId { get; set; } = Guid.Empty;
        public int SharedStorageId { get; set; }
        public StorageAccess Permission { get; set; }
        public bool IsAllowDownload { get; set; }
        public bool IsAllowWebEdit { get; set; }

        public bool IsDownloadEnabled
        {
            get
            {
                // Reading this getter forces IsAllowDownload on for owners. The result is true
                // only for a non-owner who did not start the share, so only such a recipient's
                // download setting is editable.
                if (Permission == StorageAccess.Owner)
                    IsAllowDownload = true;
                return (!IsShareInitiator && Permission != StorageAccess.Owner);
            }
        }
        public bool IsWebEditEnabled
        {
            get
            {
                // Owners get web edit forced on, while readers and external recipients get it
                // forced off. Example: an external editor reads false here and leaves
                // IsAllowWebEdit false.
                if (Permission == StorageAccess.Owner)
                    IsAllowWebEdit = true;
                else if (Permission == StorageAccess.Reader || IsExternal)
                    IsAllowWebEdit = false;
                return (!IsShareInitiator && Permission != StorageAccess.Owner && Permission != StorageAccess.Reader && !IsExternal);
            }
        }

        public bool IsShareInitiator { get; set; }

        public bool IsInternalUser
        {
            get
            {
                // True only when the recipient is not flagged external and UserType is neither
                // group kind.
                return (!IsExternal && !IsGroup && !IsExternalGroup);
            }
        }
        public bool IsExternal { get; set; }
        public bool IsGroup
        {
            get
            {
                return (UserType == RecipientType.Internal_Group);
            }
        }
        public bool IsExternalGroup
        {
            get
            {
                return (UserType == RecipientType.External_Group);
            }
        }
        public bool IsInternalPermissions
        {
            get
            {
                // An internal group counts as internal. An external group does not, because
                // IsInternalUser and IsGroup are both false for it.
                return (IsInternalUser || IsGroup);
            }
        }
        public bool IsExternalPermissions
        {
            get
            {
                return (IsExternal || IsExternalGroup);
            }
        }

        #region GroupName
        public string GroupName { get; set; }
        #endregion

        #region UsernameForSorting
        public string UsernameForSorting
        {
            get
            {
                // A non-negative id sorts by full name alone. A negative id is prefixed with
                // GroupName, so GroupName "Sales" and name "Ann" give "SalesAnn".
                if (UserId >= 0)
                    return this.UserFullname;
                else
                    return GroupName + this.UserFullname;
            }
        }
        #endregion

        public bool IsShowMemebers { get; set; }
        public bool IsNew { get; set; }
        public bool IsUnderApproval { get; set; }
        public List<UserToShareExtended> RecipientsCache { get; set; }
    }
}
