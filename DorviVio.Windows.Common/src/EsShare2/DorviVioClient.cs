namespace DorviVio.Windows.Common.EsShare2 {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class UploadRequestInfo {
        
        private System.Guid guidField;
        
        private string sessionField;
        
        private string fileExtensionsField;
        
        private int numberOfUploadField;
        
        private int remainingUploadsField;
        
        private long fileSizeField;
        
        private System.DateTime expireAtField;
        
        private string sessionIdField;
        
        private NotificationState notificationStateField;
        
        private bool noExpiryField;
        
        private URRestriction restrictionsField;
        
        private bool oTPField;
        
        private string pathTypeField;
        
        private bool disableDeleteField;
        
        public System.Guid Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public string Session {
            get {
                return this.sessionField;
            }
            set {
                this.sessionField = value;
            }
        }
        
        public string FileExtensions {
            get {
                return this.fileExtensionsField;
            }
            set {
                this.fileExtensionsField = value;
            }
        }
        
        public int NumberOfUpload {
            get {
                return this.numberOfUploadField;
            }
            set {
                this.numberOfUploadField = value;
            }
        }
        
        public int RemainingUploads {
            get {
                return this.remainingUploadsField;
            }
            set {
                this.remainingUploadsField = value;
            }
        }
        
        public long FileSize {
            get {
                return this.fileSizeField;
            }
            set {
                this.fileSizeField = value;
            }
        }
        
        public System.DateTime ExpireAt {
            get {
                return this.expireAtField;
            }
            set {
                this.expireAtField = value;
            }
        }
        
        public string SessionId {
            get {
                return this.sessionIdField;
            }
            set {
                this.sessionIdField = value;
            }
        }
        
        public NotificationState NotificationState {
            get {
                return this.notificationStateField;
            }
            set {
                this.notificationStateField = value;
            }
        }
        
        public bool NoExpiry {
            get {
                return this.noExpiryField;
            }
            set {
                this.noExpiryField = value;
            }
        }
        
        public URRestriction Restrictions {
            get {
                return this.restrictionsField;
            }
            set {
                this.restrictionsField = value;
            }
        }
        
        public bool OTP {
            get {
                return this.oTPField;
            }
            set {
                this.oTPField = value;
            }
        }
        
        public string PathType {
            get {
                return this.pathTypeField;
            }
            set {
                this.pathTypeField = value;
            }
        }
        
        public bool DisableDelete {
            get {
                return this.disableDeleteField;
            }
            set {
                this.disableDeleteField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class SharedStorageInfo {
        
        private string storageNameField;
        
        private string storageTypeField;
        
        private string fileExtensionsField;
        
        private bool fileExtensionsWhiteListField;
        
        private long fileSizeLimitField;
        
        private System.DateTime expiryAtField;
        
        private bool noExpiryField;
        
        private bool oTPField;
        
        private StoragePermissionType[] permissionsField;
        
        private bool isWebEditingEnabledField;
        
        private bool checkOutSupportedField;
        
        private bool isTrackChangesEnabledField;
        
        private System.Nullable<int> trackChangesItemIdField;
        
        public string StorageName {
            get {
                return this.storageNameField;
            }
            set {
                this.storageNameField = value;
            }
        }
        
        public string StorageType {
            get {
                return this.storageTypeField;
            }
            set {
                this.storageTypeField = value;
            }
        }
        
        public string FileExtensions {
            get {
                return this.fileExtensionsField;
            }
            set {
                this.fileExtensionsField = value;
            }
        }
        
        public bool FileExtensionsWhiteList {
            get {
                return this.fileExtensionsWhiteListField;
            }
            set {
                this.fileExtensionsWhiteListField = value;
            }
        }
        
        public long FileSizeLimit {
            get {
                return this.fileSizeLimitField;
            }
            set {
                this.fileSizeLimitField = value;
            }
        }
        
        public System.DateTime ExpiryAt {
            get {
                return this.expiryAtField;
            }
            set {
                this.expiryAtField = value;
            }
        }
        
        public bool NoExpiry {
            get {
                return this.noExpiryField;
            }
            set {
                this.noExpiryField = value;
            }
        }
        
        public bool OTP {
            get {
                return this.oTPField;
            }
            set {
                this.oTPField = value;
            }
        }
        
        public StoragePermissionType[] Permissions {
            get {
                return this.permissionsField;
            }
            set {
                this.permissionsField = value;
            }
        }
        
        public bool IsWebEditingEnabled {
            get {
                return this.isWebEditingEnabledField;
            }
            set {
                this.isWebEditingEnabledField = value;
            }
        }
        
        public bool CheckOutSupported {
            get {
                return this.checkOutSupportedField;
            }
            set {
                this.checkOutSupportedField = value;
            }
        }
        
        public bool IsTrackChangesEnabled {
            get {
                return this.isTrackChangesEnabledField;
            }
            set {
                this.isTrackChangesEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> TrackChangesItemId {
            get {
                return this.trackChangesItemIdField;
            }
            set {
                this.trackChangesItemIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class OTPProviderInfo {
        
        private string idField;
        
        private string titleField;
        
        private bool isSetupField;
        
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public bool IsSetup {
            get {
                return this.isSetupField;
            }
            set {
                this.isSetupField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class DistinctSharedStorage {
        
        private string storageUrlField;
        
        private string storageNameField;
        
        private int storageSpaceIdField;
        
        public string StorageUrl {
            get {
                return this.storageUrlField;
            }
            set {
                this.storageUrlField = value;
            }
        }
        
        public string StorageName {
            get {
                return this.storageNameField;
            }
            set {
                this.storageNameField = value;
            }
        }
        
        public int StorageSpaceId {
            get {
                return this.storageSpaceIdField;
            }
            set {
                this.storageSpaceIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class WorkflowApproverInfo {
        
        private int idField;
        
        private bool isGroupField;
        
        private string nameField;
        
        private WorkflowApproverInfo[] usersField;
        
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public bool IsGroup {
            get {
                return this.isGroupField;
            }
            set {
                this.isGroupField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public WorkflowApproverInfo[] Users {
            get {
                return this.usersField;
            }
            set {
                this.usersField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class MergedWorkflowInfo {
        
        private WorkflowType typeField;
        
        private WorkflowCompletionType completionTypeField;
        
        private WorkflowApproverInfo[] approversField;
        
        public WorkflowType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public WorkflowCompletionType CompletionType {
            get {
                return this.completionTypeField;
            }
            set {
                this.completionTypeField = value;
            }
        }
        
        public WorkflowApproverInfo[] Approvers {
            get {
                return this.approversField;
            }
            set {
                this.approversField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class SharedStorage {
        
        private int sharedStorageIdField;
        
        private System.Guid shareGuidField;
        
        private string ownerField;
        
        private string ownerNameField;
        
        private string recipientNameField;
        
        private string recipientMobileField;
        
        private string recipientOTPField;
        
        private string recipientEmailField;
        
        private int recipientIdField;
        
        private string storageUrlField;
        
        private string storageNameField;
        
        private string storageTypeField;
        
        private System.DateTime sharedAtField;
        
        private System.DateTime expiryAtField;
        
        private StoragePermissionType[] permissionsField;
        
        private bool canShareField;
        
        private bool shareInitiatorField;
        
        private bool noExpiryField;
        
        private int capacityField;
        
        private double capacityUsedField;
        
        private bool autoDeleteField;
        
        private int totalFilesField;
        
        private long totalSizeField;
        
        private bool versioningSupportedField;
        
        private bool checkOutSupportedField;
        
        private System.Nullable<System.DateTime> calculatedAtField;
        
        private long capacityUsedBytesField;
        
        private bool backgroundOperationsRequiredField;
        
        private string[] ownersField;
        
        private StorageAccess accessField;
        
        private int storageSpaceIdField;
        
        private SharedStorageRecipientType recipientTypeField;
        
        private System.Nullable<int> parentPermissionIdField;
        
        private DrivePolicy drivePolicyField;
        
        private ESDriveInfo driveInfoField;
        
        private string locationField;
        
        private bool deltaSyncSupportedField;

        private long deltaSyncSizeLimitField;
        
        private long fileSizeLimitField;
        
        private string fileExtensionsField;
        
        private bool fileExtensionsWhiteListField;
        
        private bool oTPRequiredField;
        
        private DocumentTag[] documentTagsField;
        
        private UserStorageProperties userStoragePropertiesField;
        
        private bool isUnderApprovalField;
        
        public int SharedStorageId {
            get {
                return this.sharedStorageIdField;
            }
            set {
                this.sharedStorageIdField = value;
            }
        }
        
        public System.Guid ShareGuid {
            get {
                return this.shareGuidField;
            }
            set {
                this.shareGuidField = value;
            }
        }
        
        public string Owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        public string OwnerName {
            get {
                return this.ownerNameField;
            }
            set {
                this.ownerNameField = value;
            }
        }
        
        public string RecipientName {
            get {
                return this.recipientNameField;
            }
            set {
                this.recipientNameField = value;
            }
        }
        
        public string RecipientMobile {
            get {
                return this.recipientMobileField;
            }
            set {
                this.recipientMobileField = value;
            }
        }
        
        public string RecipientOTP {
            get {
                return this.recipientOTPField;
            }
            set {
                this.recipientOTPField = value;
            }
        }
        
        public string RecipientEmail {
            get {
                return this.recipientEmailField;
            }
            set {
                this.recipientEmailField = value;
            }
        }
        
        public int RecipientId {
            get {
                return this.recipientIdField;
            }
            set {
                this.recipientIdField = value;
            }
        }
        
        public string StorageUrl {
            get {
                return this.storageUrlField;
            }
            set {
                this.storageUrlField = value;
            }
        }
        
        public string StorageName {
            get {
                return this.storageNameField;
            }
            set {
                this.storageNameField = value;
            }
        }
        
        public string StorageType {
            get {
                return this.storageTypeField;
            }
            set {
                this.storageTypeField = value;
            }
        }
        
        public System.DateTime SharedAt {
            get {
                return this.sharedAtField;
            }
            set {
                this.sharedAtField = value;
            }
        }
        
        public System.DateTime ExpiryAt {
            get {
                return this.expiryAtField;
            }
            set {
                this.expiryAtField = value;
            }
        }
        
        public StoragePermissionType[] Permissions {
            get {
                return this.permissionsField;
            }
            set {
                this.permissionsField = value;
            }
        }
        
        public bool CanShare {
            get {
                return this.canShareField;
            }
            set {
                this.canShareField = value;
            }
        }
        
        public bool ShareInitiator {
            get {
                return this.shareInitiatorField;
            }
            set {
                this.shareInitiatorField = value;
            }
        }
        
        public bool NoExpiry {
            get {
                return this.noExpiryField;
            }
            set {
                this.noExpiryField = value;
            }
        }
        
        public int Capacity {
            get {
                return this.capacityField;
            }
            set {
                this.capacityField = value;
            }
        }
        
        public double CapacityUsed {
            get {
                return this.capacityUsedField;
            }
            set {
                this.capacityUsedField = value;
            }
        }
        
        public bool AutoDelete {
            get {
                return this.autoDeleteField;
            }
            set {
                this.autoDeleteField = value;
            }
        }
        
        public int TotalFiles {
            get {
                return this.totalFilesField;
            }
            set {
                this.totalFilesField = value;
            }
        }
        
        public long TotalSize {
            get {
                return this.totalSizeField;
            }
            set {
                this.totalSizeField = value;
            }
        }
        
        public bool VersioningSupported {
            get {
                return this.versioningSupportedField;
            }
            set {
                this.versioningSupportedField = value;
            }
        }
        
        public bool CheckOutSupported {
            get {
                return this.checkOutSupportedField;
            }
            set {
                this.checkOutSupportedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> CalculatedAt {
            get {
                return this.calculatedAtField;
            }
            set {
                this.calculatedAtField = value;
            }
        }
        
        public long CapacityUsedBytes {
            get {
                return this.capacityUsedBytesField;
            }
            set {
                this.capacityUsedBytesField = value;
            }
        }
        
        public bool BackgroundOperationsRequired {
            get {
                return this.backgroundOperationsRequiredField;
            }
            set {
                this.backgroundOperationsRequiredField = value;
            }
        }
        
        public string[] Owners {
            get {
                return this.ownersField;
            }
            set {
                this.ownersField = value;
            }
        }
        
        public StorageAccess Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        public int StorageSpaceId {
            get {
                return this.storageSpaceIdField;
            }
            set {
                this.storageSpaceIdField = value;
            }
        }
        
        public SharedStorageRecipientType RecipientType {
            get {
                return this.recipientTypeField;
            }
            set {
                this.recipientTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ParentPermissionId {
            get {
                return this.parentPermissionIdField;
            }
            set {
                this.parentPermissionIdField = value;
            }
        }
        
        public DrivePolicy DrivePolicy {
            get {
                return this.drivePolicyField;
            }
            set {
                this.drivePolicyField = value;
            }
        }
        
        public ESDriveInfo DriveInfo {
            get {
                return this.driveInfoField;
            }
            set {
                this.driveInfoField = value;
            }
        }
        
        public string Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        public bool DeltaSyncSupported {
            get {
                return this.deltaSyncSupportedField;
            }
            set {
                this.deltaSyncSupportedField = value;
            }
        }

        public long DeltaSyncSizeLimit {
            get {
                return this.deltaSyncSizeLimitField;
            }
            set {
                this.deltaSyncSizeLimitField = value;
            }
        }
        
        public long FileSizeLimit {
            get {
                return this.fileSizeLimitField;
            }
            set {
                this.fileSizeLimitField = value;
            }
        }
        
        public string FileExtensions {
            get {
                return this.fileExtensionsField;
            }
            set {
                this.fileExtensionsField = value;
            }
        }
        
        public bool FileExtensionsWhiteList {
            get {
                return this.fileExtensionsWhiteListField;
            }
            set {
                this.fileExtensionsWhiteListField = value;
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
        
        public DocumentTag[] DocumentTags {
            get {
                return this.documentTagsField;
            }
            set {
                this.documentTagsField = value;
            }
        }
        
        public UserStorageProperties UserStorageProperties {
            get {
                return this.userStoragePropertiesField;
            }
            set {
                this.userStoragePropertiesField = value;
            }
        }
        
        public bool IsUnderApproval {
            get {
                return this.isUnderApprovalField;
            }
            set {
                this.isUnderApprovalField = value;
            }
        }
    }
    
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
        
        private bool hasRecipientEmailRestrictionsField;
        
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
        
        public bool HasRecipientEmailRestrictions {
            get {
                return this.hasRecipientEmailRestrictionsField;
            }
            set {
                this.hasRecipientEmailRestrictionsField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class OtpFormat {
        
        private OtpFormatType formatTypeField;
        
        private string regExField;
        
        private string[] policySettingsField;
        
        private string validationField;
        
        private string uRLPrefixField;
        
        public OtpFormatType FormatType {
            get {
                return this.formatTypeField;
            }
            set {
                this.formatTypeField = value;
            }
        }
        
        public string RegEx {
            get {
                return this.regExField;
            }
            set {
                this.regExField = value;
            }
        }
        
        public string[] PolicySettings {
            get {
                return this.policySettingsField;
            }
            set {
                this.policySettingsField = value;
            }
        }
        
        public string Validation {
            get {
                return this.validationField;
            }
            set {
                this.validationField = value;
            }
        }
        
        public string URLPrefix {
            get {
                return this.uRLPrefixField;
            }
            set {
                this.uRLPrefixField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class RequestForFileUpload {
        
        private bool expireRequiredField;
        
        private bool otpRequiredField;
        
        private bool numberOfUploadRequiredField;
        
        private int numberOfUploadField;
        
        private bool fileSizeRequiredField;
        
        private long fileSizeField;
        
        private string fileSizeMeasureField;
        
        private bool fileExtensionRequiredField;
        
        private string fileExtensionsField;
        
        private string uploadPathField;
        
        private string uploadPathTypeField;
        
        private int defaultURDurationField;
        
        private bool whiteListField;
        
        private PolicyNotificationState notificationsField;
        
        private OtpFormat[] oTPFormatsField;
        
        public bool ExpireRequired {
            get {
                return this.expireRequiredField;
            }
            set {
                this.expireRequiredField = value;
            }
        }
        
        public bool OtpRequired {
            get {
                return this.otpRequiredField;
            }
            set {
                this.otpRequiredField = value;
            }
        }
        
        public bool NumberOfUploadRequired {
            get {
                return this.numberOfUploadRequiredField;
            }
            set {
                this.numberOfUploadRequiredField = value;
            }
        }
        
        public int NumberOfUpload {
            get {
                return this.numberOfUploadField;
            }
            set {
                this.numberOfUploadField = value;
            }
        }
        
        public bool FileSizeRequired {
            get {
                return this.fileSizeRequiredField;
            }
            set {
                this.fileSizeRequiredField = value;
            }
        }
        
        public long FileSize {
            get {
                return this.fileSizeField;
            }
            set {
                this.fileSizeField = value;
            }
        }
        
        public string FileSizeMeasure {
            get {
                return this.fileSizeMeasureField;
            }
            set {
                this.fileSizeMeasureField = value;
            }
        }
        
        public bool FileExtensionRequired {
            get {
                return this.fileExtensionRequiredField;
            }
            set {
                this.fileExtensionRequiredField = value;
            }
        }
        
        public string FileExtensions {
            get {
                return this.fileExtensionsField;
            }
            set {
                this.fileExtensionsField = value;
            }
        }
        
        public string UploadPath {
            get {
                return this.uploadPathField;
            }
            set {
                this.uploadPathField = value;
            }
        }
        
        public string UploadPathType {
            get {
                return this.uploadPathTypeField;
            }
            set {
                this.uploadPathTypeField = value;
            }
        }
        
        public int DefaultURDuration {
            get {
                return this.defaultURDurationField;
            }
            set {
                this.defaultURDurationField = value;
            }
        }
        
        public bool WhiteList {
            get {
                return this.whiteListField;
            }
            set {
                this.whiteListField = value;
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
        
        public OtpFormat[] OTPFormats {
            get {
                return this.oTPFormatsField;
            }
            set {
                this.oTPFormatsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class ESDriveInfo {
        
        private int idField;
        
        private string nameField;
        
        private bool isSharedField;
        
        private StorageAccess accessField;
        
        private StoragePermissionType[] permissionsField;

        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public bool IsShared {
            get {
                return this.isSharedField;
            }
            set {
                this.isSharedField = value;
            }
        }
        
        public StorageAccess Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        public StoragePermissionType[] Permissions {
            get {
                return this.permissionsField;
            }
            set {
                this.permissionsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserStoragePropertiesSet))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class UserStorageProperties {
        
        private bool isPinnedField;
        
        private bool isHiddenField;
        
        private System.Nullable<int> orderValueField;
        
        private System.Nullable<int> categoryIdField;
        
        public bool IsPinned {
            get {
                return this.isPinnedField;
            }
            set {
                this.isPinnedField = value;
            }
        }
        
        public bool IsHidden {
            get {
                return this.isHiddenField;
            }
            set {
                this.isHiddenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> OrderValue {
            get {
                return this.orderValueField;
            }
            set {
                this.orderValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> CategoryId {
            get {
                return this.categoryIdField;
            }
            set {
                this.categoryIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class UserStoragePropertiesSet : UserStorageProperties {
        
        private int storageIdField;
        
        private bool isSharedField;
        
        public int StorageId {
            get {
                return this.storageIdField;
            }
            set {
                this.storageIdField = value;
            }
        }
        
        public bool IsShared {
            get {
                return this.isSharedField;
            }
            set {
                this.isSharedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class UserData {
        
        private string usernameField;
        
        private string fullnameField;
        
        private bool isGroupField;
        
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
        
        public string Fullname {
            get {
                return this.fullnameField;
            }
            set {
                this.fullnameField = value;
            }
        }
        
        public bool IsGroup {
            get {
                return this.isGroupField;
            }
            set {
                this.isGroupField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SharedStorageRecipientInfo))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class RecipientInfo {
        
        private int recipientIdField;
        
        private string nameField;
        
        private RecipientType recipientTypeField;
        
        private string mobileField;
        
        private string emailField;
        
        public int RecipientId {
            get {
                return this.recipientIdField;
            }
            set {
                this.recipientIdField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public RecipientType RecipientType {
            get {
                return this.recipientTypeField;
            }
            set {
                this.recipientTypeField = value;
            }
        }
        
        public string Mobile {
            get {
                return this.mobileField;
            }
            set {
                this.mobileField = value;
            }
        }
        
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
    }
}
