/*
 * Login result for share sessions: tokens, user names, a set of server feature flags, and OAuth
 * and server keys. Its Result is a ShareLoginStatus declared with new, which hides the base object
 * Result. The constructor sets it to Unknown, so it reads Unknown until assigned.
 */
using System;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.SoapResults
{
    public class ShareLoginSoapResult: SoapResult
    {
        public ShareLoginSoapResult()
        {
            Result = ShareLoginStatus.Unknown;
        }

        public Guid? Token { get; set; }
        public Guid? SecretToken { get; set; }
        /// <summary>
        /// Code that holds this object as a plain SoapResult reads the base object Result, not this
        /// status.
        /// </summary>
        public new ShareLoginStatus Result { get; set; }
        public string UserFullName { get; set; }
        public string UserPrincipalName { get; set; }
        public bool IsSupportUniversalSearch { get; set; }
        public bool IsSupporFavourites { get; set; }
        public bool IsSupportWebEdit { get; set; }
        public bool IsSupportTrackChanges { get; set; }
        public bool IsSupportWorkflows { get; set; }
        public bool IsSupportFRonCommonDrives { get; set; }
        public bool IsSupportMergeFolders { get; set; }
        public bool IsSupportCopyFromShared { get; set; }
        public bool IsSupportEditShareNumberOfDownloads { get; set; }
        public bool IsSupportBackups { get; set; }
        public bool IsSupportCheckedOutQuickAccess { get; set; }
        public bool IsSupportFolderSize { get; set; }

        public string OAuthKey { get; set; }
        public string ServerKey { get; set; }
    }
}
