/*
 * Reads, merges and converts the legacy policy XML format. Load deserializes a Policy-rooted
 * document into Policy_v0, and Apply merges another legacy policy into it. Apply follows the same
 * overwrite-or-replace rules as Policy.Apply and also merges sync intervals. ToPolicy copies
 * everything into a new current-format Policy and attaches a DrivePolicy built from Settings_v0 to
 * that policy and to each storage. Storage_v0 also converts a single storage into the StorageInfo
 * and StorageSettings types and adjusts the URL on the way.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Provision_v0
{
    /// <summary>
    /// The root element is named Policy rather than Policy_v0, which matches the default root that
    /// XmlSerializer gives the current Policy class.
    /// </summary>
    [XmlRoot("Policy")]
    public class Policy_v0
    {
        [XmlAttribute("type")]
        public Windows.Common.Provision.PolicyType Type;

        [XmlAttribute("name")]
        public string Name;

        /// <summary>
        /// Settings is read from a Settings element, the same element name that the current Policy
        /// uses by default for its Settings field.
        /// </summary>
        [XmlElement("Settings")]
        public Settings_v0 Settings;

        /// <summary>
        /// DorviVio uses the current-format class directly, and both Apply and ToPolicy copy its
        /// fields by hand into a separate object instead of sharing the instance.
        /// </summary>
        public Windows.Common.Provision.DorviVio DorviVio;

        [XmlArrayItem("Storage")]
        public List<Storage_v0> Storages;

        /// <summary>
        /// Merges pol into this legacy policy, and a null pol is ignored. Compared with
        /// Policy.Apply, it also copies EmailDocument, ExternalSharing and InternalSharing and
        /// merges SyncInterval. It does not copy ShareTermsAndConditions or ShareFROTPLabel, which
        /// Settings_v0 lacks.
        /// </summary>
        public void Apply(Policy_v0 pol)
        {
            if (pol == null)
            {
                return;
            }
            if (pol.Settings != null)
            {
                if (this.Settings == null)
                {
                    this.Settings = new Settings_v0();
                }
                this.Settings.EmailDocument = pol.Settings.EmailDocument;
                this.Settings.ExternalSharing = pol.Settings.ExternalSharing;
                this.Settings.EnableSMS = pol.Settings.EnableSMS;
                this.Settings.UploadRequests = pol.Settings.UploadRequests;
                this.Settings.InternalSharing = pol.Settings.InternalSharing;
                this.Settings.TLSProtocolForClientApps = pol.Settings.TLSProtocolForClientApps;
                if (pol.Settings.Passcode != null)
                {
                    if (this.Settings.Passcode == null)
                    {
                        this.Settings.Passcode = new Windows.Common.Provision.Passcode();
                    }
                    this.Settings.Passcode.Enabled = pol.Settings.Passcode.Enabled;
                    this.Settings.Passcode.Length = pol.Settings.Passcode.Length;
                    this.Settings.Passcode.Value = pol.Settings.Passcode.Value;
                }
                if (pol.Settings.Storages != null)
                {
                    if (this.Settings.Storages == null)
                    {
                        this.Settings.Storages = new Windows.Common.Provision.SettingsStorages();
                    }
                    this.Settings.Storages.Editable = pol.Settings.Storages.Editable;
                }
                // Only positive intervals overwrite. If this has Desktop 15 and pol has Desktop 0,
                // Desktop stays 15, so a zero or negative value in pol keeps the current one. A
                // freshly created SyncInterval keeps whatever its constructor sets for a skipped
                // value.
                if (pol.Settings.SyncInterval != null)
                {
                    if (this.Settings.SyncInterval == null)
                    {
                        this.Settings.SyncInterval = new Windows.Common.Provision.SyncInterval();
                    }
                    if (pol.Settings.SyncInterval.Desktop > 0)
                    {
                        this.Settings.SyncInterval.Desktop = pol.Settings.SyncInterval.Desktop;
                    }
                    if (pol.Settings.SyncInterval.Mobile > 0)
                    {
                        this.Settings.SyncInterval.Mobile = pol.Settings.SyncInterval.Mobile;
                    }
                }
                if (pol.Settings.SupportedStorages != null)
                {
                    if (this.Settings.SupportedStorages == null)
                    {
                        this.Settings.SupportedStorages = new List<Windows.Common.Provision.StorageProp>();
                    }
                    // Entries are replaced by StorageType, and the pol entry itself is added
                    // rather than a copy. Both policies then share that StorageProp object.
                    foreach (Windows.Common.Provision.StorageProp sp in pol.Settings.SupportedStorages)
                    {
                        this.Settings.SupportedStorages.RemoveAll(delegate (Windows.Common.Provision.StorageProp s)
                        {
                            return s.StorageType == sp.StorageType;
                        });
                        this.Settings.SupportedStorages.Add(sp);
                    }
                }
            }
            // This block writes into this.DorviVio and its URL, creating them when they are absent.
            if (pol.DorviVio != null)
            {
                if (this.DorviVio == null)
                {
                    this.DorviVio = new Windows.Common.Provision.DorviVio();
                }
                if (pol.DorviVio.URL != null)
                {
                    if (this.DorviVio.URL == null)
                    {
                        this.DorviVio.URL = new Windows.Common.Provision.Url();
                    }
                    this.DorviVio.URL.Editable = pol.DorviVio.URL.Editable;
                    this.DorviVio.URL.Value = pol.DorviVio.URL.Value;
                }
                // Username and Password are copied only when they are non-null in pol, so an
                // omitted credential leaves the current one in place.
                if (pol.DorviVio.Username != null)
                {
                    this.DorviVio.Username = pol.DorviVio.Username;
                }
                if (pol.DorviVio.Password != null)
                {
                    this.DorviVio.Password = pol.DorviVio.Password;
                }
            }
            // Storages are matched by Name and replaced with copies from the Storage_v0 copy
            // constructor. That constructor drops Username and Password unless AlterAuth is set.
            // this.Storages must already exist, since it is not created here.
            if (pol.Storages != null)
            {
                foreach (Storage_v0 ss in pol.Storages)
                {
                    this.Storages.RemoveAll(delegate (Storage_v0 s)
                    {
                        return s.Name == ss.Name;
                    });
                    this.Storages.Add(new Storage_v0(ss));
                }
            }
        }

        /// <summary>
        /// Deserializes without an XML resolver, so the reader does not fetch external DTDs or
        /// entities. Unlike Policy.Load, it leaves storage names as written.
        /// </summary>
        public static Policy_v0 Load(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Policy_v0));
            StringReader returnReader = new StringReader(xml);
            XmlTextReader readers = new XmlTextReader(returnReader);
            readers.XmlResolver = null;
            return serializer.Deserialize(readers) as Policy_v0;
        }

        public override string ToString()
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            StringWriter writer = new StringWriter();
            XmlTextWriter writers = new XmlTextWriter(writer);
            serializer.Serialize(writers, this);
            // Flush moves buffered output into the StringWriter before its text is taken.
            writers.Flush();
            return writer.ToString();
        }

        /// <summary>
        /// Builds a new current-format Policy from this one and leaves this object unchanged.
        /// policy.Settings, policy.DorviVio and policy.Storages start null, so they are created
        /// fresh here. The remove-then-add loops can therefore only drop earlier entries from this
        /// policy's own lists.
        /// </summary>
        public Windows.Common.Provision.Policy ToPolicy()
        {
            Windows.Common.Provision.Policy policy = new Windows.Common.Provision.Policy();
            if (this.Settings != null)
            {
                if (policy.Settings == null)
                {
                    policy.Settings = new Windows.Common.Provision.Settings();
                }
                // These Settings fields map one to one. The OTP, expiry, share-folder and sharing
                // flags go into the DrivePolicy built below instead.
                policy.Settings.DesktopSync = this.Settings.DesktopSync;
                policy.Settings.HomingDays = this.Settings.HomingDays;
                policy.Settings.MaxDuration = this.Settings.MaxDuration;
                policy.Settings.ThumbnailSupportedExtensions = this.Settings.ThumbnailSupportedExtensions;
                policy.Settings.ViewOnlySupported = this.Settings.ViewOnlySupported;
                policy.Settings.ViewOnlyTypes = this.Settings.ViewOnlyTypes;
                policy.Settings.EnableSMS = this.Settings.EnableSMS;
                policy.Settings.UploadRequests = this.Settings.UploadRequests;
                policy.Settings.TLSProtocolForClientApps = this.Settings.TLSProtocolForClientApps;
                // Each RequestForFileUpload field is copied into the target's own object, so a
                // later edit to one policy's instance does not change the other's.
                if (this.Settings.RequestForFileUpload != null)
                {
                    if (policy.Settings.RequestForFileUpload == null)
                    {
                        policy.Settings.RequestForFileUpload = new Windows.Common.Provision.RequestForFileUpload();
                    }
                    policy.Settings.RequestForFileUpload.DefaultURDuration = this.Settings.RequestForFileUpload.DefaultURDuration;
                    policy.Settings.RequestForFileUpload.ExpireRequired = this.Settings.RequestForFileUpload.ExpireRequired;
                    policy.Settings.RequestForFileUpload.FileExtensionRequired = this.Settings.RequestForFileUpload.FileExtensionRequired;
                    policy.Settings.RequestForFileUpload.FileExtensions = this.Settings.RequestForFileUpload.FileExtensions;
                    policy.Settings.RequestForFileUpload.FileSize = this.Settings.RequestForFileUpload.FileSize;
                    policy.Settings.RequestForFileUpload.FileSizeMeasure = this.Settings.RequestForFileUpload.FileSizeMeasure;
                    policy.Settings.RequestForFileUpload.FileSizeRequired = this.Settings.RequestForFileUpload.FileSizeRequired;
                    policy.Settings.RequestForFileUpload.NumberOfUpload = this.Settings.RequestForFileUpload.NumberOfUpload;
                    policy.Settings.RequestForFileUpload.NumberOfUploadRequired = this.Settings.RequestForFileUpload.NumberOfUploadRequired;
                    policy.Settings.RequestForFileUpload.OtpRequired = this.Settings.RequestForFileUpload.OtpRequired;
                    policy.Settings.RequestForFileUpload.UploadPath = this.Settings.RequestForFileUpload.UploadPath;
                    policy.Settings.RequestForFileUpload.WhiteList = this.Settings.RequestForFileUpload.WhiteList;
                }
                if (this.Settings.Passcode != null)
                {
                    if (policy.Settings.Passcode == null)
                    {
                        policy.Settings.Passcode = new Windows.Common.Provision.Passcode();
                    }
                    policy.Settings.Passcode.Enabled = this.Settings.Passcode.Enabled;
                    policy.Settings.Passcode.Length = this.Settings.Passcode.Length;
                    policy.Settings.Passcode.Value = this.Settings.Passcode.Value;
                }
                if (this.Settings.Storages != null)
                {
                    if (policy.Settings.Storages == null)
                    {
                        policy.Settings.Storages = new Windows.Common.Provision.SettingsStorages();
                    }
                    policy.Settings.Storages.Editable = this.Settings.Storages.Editable;
                }
                if (this.Settings.SupportedStorages != null)
                {
                    if (policy.Settings.SupportedStorages == null)
                    {
                        policy.Settings.SupportedStorages = new List<Windows.Common.Provision.StorageProp>();
                    }
                    // Because the target list starts empty, this keeps the last entry for each
                    // StorageType from this policy's list, so [X1, Y, X2] becomes [Y, X2]. The
                    // entries are shared, not copied.
                    foreach (Windows.Common.Provision.StorageProp sp in this.Settings.SupportedStorages)
                    {
                        policy.Settings.SupportedStorages.RemoveAll(delegate (Windows.Common.Provision.StorageProp s)
                        {
                            return s.StorageType == sp.StorageType;
                        });
                        policy.Settings.SupportedStorages.Add(sp);
                    }
                }
                // DrivePolicy_v0 is set only when Settings exists; otherwise it stays null.
                policy.DrivePolicy_v0 = new Windows.Common.Provision.DrivePolicy(this.Settings);
            }
            if (this.DorviVio != null)
            {
                if (policy.DorviVio == null)
                {
                    policy.DorviVio = new Windows.Common.Provision.DorviVio();
                }
                if (this.DorviVio.URL != null)
                {
                    if (policy.DorviVio.URL == null)
                    {
                        policy.DorviVio.URL = new Windows.Common.Provision.Url();
                    }
                    policy.DorviVio.URL.Editable = this.DorviVio.URL.Editable;
                    policy.DorviVio.URL.Value = this.DorviVio.URL.Value;
                }
                if (this.DorviVio.Username != null)
                {
                    policy.DorviVio.Username = this.DorviVio.Username;
                }
                if (this.DorviVio.Password != null)
                {
                    policy.DorviVio.Password = this.DorviVio.Password;
                }
            }
            // As with SupportedStorages, a later Storage_v0 with a repeated Name replaces an
            // earlier one, so [a, b, a'] yields [b, a'].
            if (this.Storages != null)
            {
                if (policy.Storages == null)
                {
                    policy.Storages = new List<Windows.Common.Provision.Storage>();
                }
                foreach (Storage_v0 ss in this.Storages)
                {
                    policy.Storages.RemoveAll(delegate (Windows.Common.Provision.Storage s)
                    {
                        return s.Name == ss.Name;
                    });
                    Windows.Common.Provision.Storage st = new Windows.Common.Provision.Storage(ss);
                    // Each storage gets its own DrivePolicy instance built from the same legacy
                    // settings, so the instances start with identical values but can be edited
                    // independently. this.Settings must be non-null here, because that constructor
                    // reads from it.
                    st.DrivePolicy = new Windows.Common.Provision.DrivePolicy(this.Settings);
                    policy.Storages.Add(st);
                }
            }
            return policy;
        }
    }

    /// <summary>
    /// Holds legacy settings as read from XML. EnableSMS, InternalSharing, UploadRequests and
    /// DesktopSync start true. XmlSerializer only assigns members that appear in the document, so a
    /// legacy file that omits these four yields true for them, while the other bools default to
    /// false.
    /// </summary>
    public class Settings_v0
    {
        public bool  EnableSMS = true;

        public bool InternalSharing = true;

        public bool UploadRequests = true;

        public Windows.Common.Provision.SettingsStorages Storages;

        public Windows.Common.Provision.Passcode Passcode;

        public bool ExternalSharing;

        public bool EmailDocument;

        public Windows.Common.Provision.SyncInterval SyncInterval;

        public int HomingDays;

        public bool OTPRequired;

        public bool ExpireRequired;

        public Windows.Common.Provision.RequestForFileUpload RequestForFileUpload;

        public int DefaultShareDuration;

        public int MaxDuration;

        public string ViewOnlyTypes;

        public bool ViewOnlySupported;

        public string ThumbnailSupportedExtensions;

        public bool ShareFolder;

        public bool ShareFolderExpireRequired;

        public bool ShareFolderAutoDeleteEnabled;

        public int DefaultShareFolderDuration;

        public bool DesktopSync = true;

        public Windows.Common.Provision.TLSProtocolForClientAppsType TLSProtocolForClientApps;

        /// <summary>
        /// Serialized as a SupportedStorages element that contains one StorageProp element per
        /// entry.
        /// </summary>
        [XmlArrayItem("StorageProp")]
        public List<Windows.Common.Provision.StorageProp> SupportedStorages;
    }

    /// <summary>
    /// Holds one storage entry in the legacy format, with a copy, a clone and conversions into
    /// StorageInfo and StorageSettings.
    /// </summary>
    public class Storage_v0
    {
        public int Id;

        public Windows.Common.Provision.StorageType Type;

        public string Name;

        public string Path;

        public bool AlterAuth;

        public Windows.Common.Provision.SyncInterval SyncInterval;

        public string Username;

        public string Password;

        public bool CheckOutSupported;

        public bool VersioningSupported;

        public bool RecycleBinSupported;

        public bool CanShare;

        public Windows.Common.Provision.StorageAccess Access;

        public bool UserPersonal;

        public int StorageSpaceId;

        public Storage_v0()
        {
        }

        /// <summary>
        /// Copies every field, but copies Username and Password only when AlterAuth is true. A
        /// storage without alternate authentication therefore has null credentials in the copy.
        /// </summary>
        public Storage_v0(Storage_v0 storage)
        {
            this.Id = storage.Id;
            this.Type = storage.Type;
            this.Name = storage.Name;
            this.Path = storage.Path;
            this.CheckOutSupported = storage.CheckOutSupported;
            this.VersioningSupported = storage.VersioningSupported;
            this.RecycleBinSupported = storage.RecycleBinSupported;
            this.CanShare = storage.CanShare;
            this.AlterAuth = storage.AlterAuth;
            this.Access = storage.Access;
            this.UserPersonal = storage.UserPersonal;
            this.StorageSpaceId = storage.StorageSpaceId;
            if (this.AlterAuth)
            {
                this.Username = storage.Username;
                this.Password = storage.Password;
            }
            // SyncInterval gets a new object, and only positive Desktop and Mobile values are
            // carried over. For a source with Desktop 0 and Mobile 30, the copy has Mobile 30 and
            // whatever Desktop value new SyncInterval() sets.
            if (storage.SyncInterval != null)
            {
                this.SyncInterval = new Windows.Common.Provision.SyncInterval();
                if (storage.SyncInterval.Desktop > 0)
                {
                    this.SyncInterval.Desktop = storage.SyncInterval.Desktop;
                }
                if (storage.SyncInterval.Mobile > 0)
                {
                    this.SyncInterval.Mobile = storage.SyncInterval.Mobile;
                }
            }
        }

        public Storage_v0 Clone()
        {
            // Clone goes through the copy constructor, so it follows the same AlterAuth and
            // SyncInterval rules.
            return new Storage_v0(this);
        }

        /// <summary>
        /// Maps to StorageInfo with Path as Url. Credentials is always set to a new
        /// NetworkCredential from Username and Password, whatever AlterAuth holds.
        /// </summary>
        public StorageInfo ToStorageInfo()
        {
            return new StorageInfo()
            {
                Id = this.Id,
                Name = this.Name,
                Url = this.Path,
                Type = this.Type,
                IsAlterAuth = this.AlterAuth,
                Credentials = new NetworkCredential(this.Username, this.Password),
                Access = this.Access,
                IsUserPersonal = this.UserPersonal,
                StorageSpaceId = this.StorageSpaceId
            };
        }

        /// <summary>
        /// Builds a provisioned, non-shared StorageSettings whose RemoteName is the storage Name,
        /// then normalizes the URL. A missing trailing PathSeparator is appended, and for S3, Azure
        /// and Ali a scheme prefix is inserted unless it is already present.
        /// </summary>
        public StorageSettings ToStorageConfig()
        {
            StorageSettings storageSetting = new StorageSettings()
            {
                Id = this.Id,
                Name = this.Name,
                Url = this.Path,
                StorageType = this.Type,
                UseAlterAuth = this.AlterAuth,
                UserName = this.Username,
                Password = this.Password,
                CheckOutSupported = this.CheckOutSupported,
                VersioningSupported = this.VersioningSupported,
                RecycleBinSupported = this.RecycleBinSupported,
                Access = this.Access,
                IsShared = false,
                SharedStorageOwner = null,
                Provisioned = true,
                RemoteName = this.Name,
                IsUserPersonal = this.UserPersonal,
                StorageSpaceId = this.StorageSpaceId
            };
            // Path must be non-null here, because EndsWith is called on it. PathSeparator is read
            // after all initializer values have been assigned.
            if (!storageSetting.Url.EndsWith(storageSetting.PathSeparator))
            {
                storageSetting.Url = string.Concat(storageSetting.Url, storageSetting.PathSeparator);
            }
            // The separator is appended before the prefix is inserted. For an S3 storage with Path
            // "bucket", the Url becomes "bucket" plus the separator, with "s3:" then placed in
            // front. SP, CIFS and any other type keep the Url unchanged at this step.
            switch (storageSetting.StorageType)
            {
                case Windows.Common.Provision.StorageType.SP:
                    {
                        break;
                    }
                case Windows.Common.Provision.StorageType.CIFS:
                    {
                        break;
                    }
                case Windows.Common.Provision.StorageType.S3:
                    {
                        // The prefix check ignores case, so a Path that already starts with "S3:"
                        // is left as it is and not prefixed twice.
                        if (!storageSetting.Url.StartsWith("s3:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            storageSetting.Url = storageSetting.Url.Insert(0, "s3:");
                        }
                        break;
                    }
                case Windows.Common.Provision.StorageType.Azure:
                    {
                        if (!storageSetting.Url.StartsWith("azure:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            storageSetting.Url = storageSetting.Url.Insert(0, "azure:");
                        }
                        break;
                    }
                case Windows.Common.Provision.StorageType.Ali:
                    {
                        if (!storageSetting.Url.StartsWith("ali:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            storageSetting.Url = storageSetting.Url.Insert(0, "ali:");
                        }
                        break;
                    }
            }
            return storageSetting;
        }
    }
}
