namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class DrivePolicy {
        
        private bool externalSharingField;
        
        private bool internalSharingField;
        
        private bool pDFAnnotationField;
        
        private bool emailDocumentField;
        
        private bool iOSOpenInField;
        
        private int defaultShareDurationField;
        
        private bool oTPRequiredField;
        
        private bool expireRequiredField;
        
        private bool enableSMSField;
        
        private int externalShareDownloadAttemptsField;
        
        private PolicyNotificationState notificationsField;
        
        private bool shareFolderField;
        
        private bool shareFolderExpireRequiredField;
        
        private bool shareFolderAutoDeleteEnabledField;
        
        private int defaultShareFolderDurationField;
        
        private bool shareFolderExternalField;
        
        private bool shareFolderOTPRequiredField;
        
        private long shareFolderFileSizeLimitField;
        
        private string shareFolderFileExtensionsField;
        
        private bool shareFolderFileExtensionsWhiteListField;
        
        private int cacheTTLField;
        
        private bool desktopSyncField;
        
        private bool trackChangesField;
        
        private bool uploadRequestsField;
        
        private long uploadRestrictionSizeField;
        
        private string uploadRestrictionTypesField;
        
        private OtpFormat[] oTPFormatsField;
        
        private RequestForFileUpload requestForFileUploadField;
        
        public bool ExternalSharing {
            get {
                return this.externalSharingField;
            }
            set {
                this.externalSharingField = value;
            }
        }
        
        public bool InternalSharing {
            get {
                return this.internalSharingField;
            }
            set {
                this.internalSharingField = value;
            }
        }
        
        public bool PDFAnnotation {
            get {
                return this.pDFAnnotationField;
            }
            set {
                this.pDFAnnotationField = value;
            }
        }
        
        public bool EmailDocument {
            get {
                return this.emailDocumentField;
            }
            set {
                this.emailDocumentField = value;
            }
        }
        
        public bool iOSOpenIn {
            get {
                return this.iOSOpenInField;
            }
            set {
                this.iOSOpenInField = value;
            }
        }
        
        public int DefaultShareDuration {
            get {
                return this.defaultShareDurationField;
            }
            set {
                this.defaultShareDurationField = value;
            }
        }
        
        public bool OTPRequired {
            get {
                return this.oTPRequiredField;
            }
            set {
                this.oTPRequiredField = value;
            }
        }
        
        public bool ExpireRequired {
            get {
                return this.expireRequiredField;
            }
            set {
                this.expireRequiredField = value;
            }
        }
        
        public bool EnableSMS {
            get {
                return this.enableSMSField;
            }
            set {
                this.enableSMSField = value;
            }
        }
        
        public int ExternalShareDownloadAttempts {
            get {
                return this.externalShareDownloadAttemptsField;
            }
            set {
                this.externalShareDownloadAttemptsField = value;
            }
        }
        
        public PolicyNotificationState Notifications {
            get {
                return this.notificationsField;
            }
            set {
                this.notificationsField = value;
            }
        }
        
        public bool ShareFolder {
            get {
                return this.shareFolderField;
            }
            set {
                this.shareFolderField = value;
            }
        }
        
        public bool ShareFolderExpireRequired {
            get {
                return this.shareFolderExpireRequiredField;
            }
            set {
                this.shareFolderExpireRequiredField = value;
            }
        }
        
        public bool ShareFolderAutoDeleteEnabled {
            get {
                return this.shareFolderAutoDeleteEnabledField;
            }
            set {
                this.shareFolderAutoDeleteEnabledField = value;
            }
        }
        
        public int DefaultShareFolderDuration {
            get {
                return this.defaultShareFolderDurationField;
            }
            set {
                this.defaultShareFolderDurationField = value;
            }
        }
        
        public bool ShareFolderExternal {
            get {
                return this.shareFolderExternalField;
            }
            set {
                this.shareFolderExternalField = value;
            }
        }
        
        public bool ShareFolderOTPRequired {
            get {
                return this.shareFolderOTPRequiredField;
            }
            set {
                this.shareFolderOTPRequiredField = value;
            }
        }
        
        public long ShareFolderFileSizeLimit {
            get {
                return this.shareFolderFileSizeLimitField;
            }
            set {
                this.shareFolderFileSizeLimitField = value;
            }
        }
        
        public string ShareFolderFileExtensions {
            get {
                return this.shareFolderFileExtensionsField;
            }
            set {
                this.shareFolderFileExtensionsField = value;
            }
        }
        
        public bool ShareFolderFileExtensionsWhiteList {
            get {
                return this.shareFolderFileExtensionsWhiteListField;
            }
            set {
                this.shareFolderFileExtensionsWhiteListField = value;
            }
        }
        
        public int CacheTTL {
            get {
                return this.cacheTTLField;
            }
            set {
                this.cacheTTLField = value;
            }
        }
        
        public bool DesktopSync {
            get {
                return this.desktopSyncField;
            }
            set {
                this.desktopSyncField = value;
            }
        }
        
        public bool TrackChanges {
            get {
                return this.trackChangesField;
            }
            set {
                this.trackChangesField = value;
            }
        }
        
        public bool UploadRequests {
            get {
                return this.uploadRequestsField;
            }
            set {
                this.uploadRequestsField = value;
            }
        }
        
        public long UploadRestrictionSize {
            get {
                return this.uploadRestrictionSizeField;
            }
            set {
                this.uploadRestrictionSizeField = value;
            }
        }
        
        public string UploadRestrictionTypes {
            get {
                return this.uploadRestrictionTypesField;
            }
            set {
                this.uploadRestrictionTypesField = value;
            }
        }
        
        public OtpFormat[] OTPFormats {
            get {
                return this.oTPFormatsField;
            }
            set {
                this.oTPFormatsField = value;
            }
        }
        
        public RequestForFileUpload RequestForFileUpload {
            get {
                return this.requestForFileUploadField;
            }
            set {
                this.requestForFileUploadField = value;
            }
        }
    }
}
