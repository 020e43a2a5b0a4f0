using GalsaRio.Common.Config;
using System;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Config_v0
{
  /// <summary>
  /// Older settings format, stored encrypted in Configuration.xml under the root element
  /// "Configuration". The property names are the XML element names, so renaming one stops older
  /// files from loading that value.
  /// </summary>
  [SerializerSettings("Configuration.xml", IsEncrypted = true)]
  [XmlRoot("Configuration")]
  public class Configuration_v0
  {
    /// <summary>
    /// Starts with a default connection, so DorviVio is not null when a file has no connection
    /// element.
    /// </summary>
    private ESConnection_v0 fDorviVio = new ESConnection_v0();
    public ESConnection_v0 DorviVio
    {
      get
      {
        return fDorviVio;
      }
      set
      {
        fDorviVio = value;
      }
    }

    public Boolean AutoProvision { get; set; } = false;
    /// <summary>
    /// With no stored value, this reads as DateTime.MinValue.
    /// </summary>
    public DateTime LastConfigRetrieval { get; set; }
  }

  /// <summary>
  /// Connection and policy settings for one server. Each field's initializer is the value kept when
  /// the XML has no matching element.
  /// </summary>
  public class ESConnection_v0
  {

    private string fUrl = string.Empty;
    public string Url
    {
      get { return this.fUrl; }
      set { this.fUrl = value; }
    }

    private string fUserName = string.Empty;
    public string UserName
    {
      get { return this.fUserName; }
      set { this.fUserName = value; }
    }

    private string fPassword = string.Empty;
    public string Password
    {
      get { return this.fPassword; }
      set { this.fPassword = value; }
    }

    private bool fIsValid = false;
    public bool IsValid
    {
      get { return this.fIsValid; }
      set { this.fIsValid = value; }
    }

    /// <summary>
    /// Starts true, so a new or missing setting is treated as a first run.
    /// </summary>
    private bool fIsFirstRun = true;
    public bool IsFirstRun
    {
      get { return fIsFirstRun; }
      set { fIsFirstRun = value; }
    }


    private bool fIsOnline = true;
    /// <summary>
    /// Indicates if DorviVio was connected at last verification
    /// </summary>
    public bool IsOnline
    {
      get { return this.fIsOnline; }
      set { this.fIsOnline = value; }
    }

    /// <summary>
    /// The default is 5 when the file gives no value.
    /// </summary>
    private int fSyncES = 5;
    public int SyncES
    {
      get { return this.fSyncES; }
      set { this.fSyncES = value; }
    }

    /// <summary>
    /// -1 means not yet chosen. It is neither 0, which is ES storage, nor any other value, which is
    /// personal storage.
    /// </summary>
    private int fStorageType = -1;
    /// <summary>
    /// Indicates if an ES account should use default storage for uploads or if Personal Storage should be picked instead (0->ES Storage; Otherwise -> User personal storage)
    /// </summary>
    public int StorageType
    {
      get { return this.fStorageType; }
      set { this.fStorageType = value; }
    }

    private bool fEditableWS = true;
    public bool EditableWS
    {
      get { return this.fEditableWS; }
      set { this.fEditableWS = value; }
    }

    private bool fEditableStorages = true;
    /// <summary>
    /// Indicates if Storages are easi to be managed by others
    /// </summary>
    public bool EditableStorages
    {
      get { return this.fEditableStorages; }
      set { this.fEditableStorages = value; }
    }

    private bool fExternalSharing = true;
    /// <summary>
    /// Indicates if External Sharing is allowed to any user
    /// </summary>
    public bool ExternalSharing
    {
      get { return this.fExternalSharing; }
      set { this.fExternalSharing = value; }
    }

    private bool fOTPRequired = true;
    /// <summary>
    /// Indicates if it's required to send the OTP when files are sent by email
    /// </summary>
    public bool OTPRequired
    {
      get { return this.fOTPRequired; }
      set { this.fOTPRequired = value; }
    }

    private bool fExpireRequired = true;
    /// <summary>
    /// Indicates if it's required to set an expiration date when files are sent by email
    /// </summary>
    public bool ExpireRequired
    {
      get { return this.fExpireRequired; }
      set { this.fExpireRequired = value; }
    }

    private bool fIsUsingAD = false;
    /// <summary>
    /// Indicates if DorviVio is using AD Credentials or not
    /// </summary>
    public bool IsUsingAD
    {
      get { return this.fIsUsingAD; }
      set { this.fIsUsingAD = value; }
    }

    /// <summary>
    /// The default true means AD credentials are tried first when nothing is stored.
    /// </summary>
    private bool fLastAttempt = true;
    /// <summary>
    /// true -> AD credentials; false -> typed credentials
    /// </summary>
    public bool LastAttempt
    {
      get { return this.fLastAttempt; }
      set { this.fLastAttempt = value; }
    }

    /// <summary>
    /// The default is worked out from the current user's profile folder when the object is created,
    /// so it differs per user and machine.
    /// </summary>
    private string fHomeFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
    public string HomeFolder
    {
      get { return this.fHomeFolder; }
      set { this.fHomeFolder = value; }
    }

    private bool fShowNotifications = true;
    /// <summary>
    /// true -> displays a toaster notification per file modified; false -> only 1 toaster
    /// </summary>
    public bool ShowNotifications
    {
      get { return this.fShowNotifications; }
      set { this.fShowNotifications = value; }
    }

    private String fLastSync = String.Empty;
    public String LastSync
    {
      get { return this.fLastSync; }
      set { this.fLastSync = value; }
    }

    private bool fMutliAD = false;
    /// <summary>
    /// Indicates if the dorvivio server has a Multiple Domain configuration
    /// </summary>
    public bool MultiAD
    {
      get { return this.fMutliAD; }
      set { this.fMutliAD = value; }
    }

    /// <summary>
    /// A zero default means no value was received. Whether zero means no limit is decided by the
    /// code that reads this setting.
    /// </summary>
    private long fMaxUploadFileSize = 0;
    /// <summary>
    /// Max file Upload size bytes allowed per file
    /// </summary>
    public long MaxUploadFileSize
    {
      get { return this.fMaxUploadFileSize; }
      set { this.fMaxUploadFileSize = value; }
    }

    /// <summary>
    /// A zero default means no value was received from the server.
    /// </summary>
    private int fMaxUploadNumber = 0;
    /// <summary>
    /// Maximum number of upload per each Upload request
    /// </summary>
    public int MaxUploadNumber
    {
      get { return this.fMaxUploadNumber; }
      set { this.fMaxUploadNumber = value; }
    }

    private bool fExpireRequiredForUploadRequest = true;
    /// <summary>
    /// Indicates if it's required to set an expiration date when files are uploaded by email
    /// </summary>
    public bool ExpireRequiredForUploadRequest
    {
      get { return this.fExpireRequiredForUploadRequest; }
      set { this.fExpireRequiredForUploadRequest = value; }
    }

    private bool fOtpRequiredForUploadRequest = true;
    /// <summary>
    /// Indicates if it's required to include an OTP when files are uploaded by email
    /// </summary>
    public bool OtpRequiredForUploadRequest
    {
      get { return this.fOtpRequiredForUploadRequest; }
      set { this.fOtpRequiredForUploadRequest = value; }
    }

    private bool fFileSizeRequired = false;
    /// <summary>
    /// Indicates if it's required to have the file size configuration
    /// </summary>
    public bool FileSizeRequired
    {
      get { return this.fFileSizeRequired; }
      set { this.fFileSizeRequired = value; }
    }

    private bool fFileExtensionRequired = false;
    /// <summary>
    /// Indicates if it's required to have the file extension configuration
    /// </summary>
    public bool FileExtensionRequired
    {
      get { return this.fFileExtensionRequired; }
      set { this.fFileExtensionRequired = value; }
    }

    private string fFileExtensions = string.Empty;
    public string FileExtensions
    {
      get { return this.fFileExtensions; }
      set { this.fFileExtensions = value; }
    }

    private string fUploadPath = string.Empty;
    public string UploadPath
    {
      get { return this.fUploadPath; }
      set { this.fUploadPath = value; }
    }

    private bool fNumberOfUploadRequired = false;
    /// <summary>
    /// Indicates if it's required to have the number of upload configuration
    /// </summary>
    public bool NumberOfUploadRequired
    {
      get { return this.fNumberOfUploadRequired; }
      set { this.fNumberOfUploadRequired = value; }
    }

    /// <summary>
    /// Holds the unit that goes with the file size setting. It stays empty until one is stored.
    /// </summary>
    private string fFileSizeMeasure = string.Empty;
    public string FileSizeMeasure
    {
      get { return this.fFileSizeMeasure; }
      set { this.fFileSizeMeasure = value; }
    }

    private bool fEnableSMS = true;
    /// <summary>
    /// Indicates if it will allow SMS technique usage
    /// </summary>
    public bool EnableSMS
    {
      get { return this.fEnableSMS; }
      set { this.fEnableSMS = value; }
    }

    private bool fInternalSharing = false;
    /// <summary>
    /// Indicates if Internal Sharing is allowed to any user
    /// </summary>
    public bool InternalSharing
    {
      get { return this.fInternalSharing; }
      set { this.fInternalSharing = value; }
    }

    private bool fUploadRequests = false;
    /// <summary>
    /// Indicates if Upload Requests is allowed to any user
    /// </summary>
    public bool UploadRequests
    {
      get { return this.fUploadRequests; }
      set { this.fUploadRequests = value; }
    }

  }
}
