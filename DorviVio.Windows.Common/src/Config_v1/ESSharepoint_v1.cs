/*
 * Holds an older flat record of one storage connection, with its type kept as text, and converts
 * it into a StorageSettings. The conversion copies every field except IsNew straight across, and
 * turns the type text into the Provision.StorageType enum when the text parses.
 */
using System;
using DorviVio.Windows.Common.Config;

namespace DorviVio.Windows.Common.Config_v1
{
    public class ESSharepoint_v1
    {
        private bool fUseAlterAuth;
        private string fUrl = string.Empty;
        private string fName = string.Empty;
        private string fUserName = string.Empty;
        private string fPassword = string.Empty;
        private bool fIsValid;
        /// <summary>
        /// A new record counts as new and has an empty type string until a type is assigned.
        /// </summary>
        private bool fIsNew = true;
        private string fStorageType = string.Empty;
        private string fExternalGuid = string.Empty;
        private bool fProvisioned;
        private bool fCheckOutSupported;
        private bool fVersioningSupported;

        public bool UseAlterAuth
        {
            get { return fUseAlterAuth; }
            set { fUseAlterAuth = value; }
        }
        public string Url
        {
            get { return fUrl; }
            set { fUrl = value; }
        }
        public string UserName
        {
            get { return fUserName; }
            set { fUserName = value; }
        }
        public string Password
        {
            get { return fPassword; }
            set { fPassword = value; }
        }
        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }
        public bool IsValid
        {
            get { return fIsValid; }
            set { fIsValid = value; }
        }
        public bool IsNew
        {
            get { return fIsNew; }
            set { fIsNew = value; }
        }
        public string StorageType
        {
            get { return fStorageType; }
            set { fStorageType = value; }
        }
        public string ExternalGuid
        {
            get { return fExternalGuid; }
            set { fExternalGuid = value; }
        }
        public bool Provisioned
        {
            get { return fProvisioned; }
            set { fProvisioned = value; }
        }
        public bool CheckOutSupported
        {
            get { return fCheckOutSupported; }
            set { fCheckOutSupported = value; }
        }
        public bool VersioningSupported
        {
            get { return fVersioningSupported; }
            set { fVersioningSupported = value; }
        }

        /// <summary>
        /// IsNew is not carried over, so the result does not record whether the storage was new.
        /// </summary>
        public StorageSettings ToStorageSettings()
        {
            StorageSettings settings = new StorageSettings
            {
                CheckOutSupported = this.CheckOutSupported,
                ExternalGuid = this.ExternalGuid,
                IsValid = this.IsValid,
                Name = this.Name,
                Password = this.Password,
                Provisioned = this.Provisioned,
                Url = this.Url,
                UseAlterAuth = this.UseAlterAuth,
                UserName = this.UserName,
                VersioningSupported = this.VersioningSupported
            };
            Provision.StorageType st;
            // Parsing ignores case, so a member name matches in any casing. Enum.TryParse also
            // accepts a numeric string such as "3", even when no member has that value. When
            // parsing fails, as with the default empty string or an unknown name, nothing is
            // thrown and StorageType keeps the default that StorageSettings gives it.
            if (Enum.TryParse(StorageType, true, out st))
            {
                settings.StorageType = st;
            }
            return settings;
        }
    }
}
