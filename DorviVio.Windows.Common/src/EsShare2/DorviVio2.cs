namespace DorviVio.Windows.Common.EsShare2 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LoginExOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CompleteOAuthLoginOptions))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class LoginOptions : ESOptions {
        
        private string deviceIDField;
        
        private string deviceTypeField;
        
        private string appVersionField;
        
        private string deviceNameField;
        
        private string deviceSystemField;
        
        private string credentialsField;
        
        private string credentialsKeyField;
        
        private string cAPTCHATokenField;
        
        private int invalidUserAttemptsField;
        
        private bool isOAuthKeyField;
        
        private string keyField;
        
        private HTTPResponseType hTTPResponseTypeField;
        
        private bool logoutFromAllDevicesField;
        
        private bool supportViewerPermissionsField;
        
        private bool supportESLinksField;
        
        private bool supportBackgroundMoveField;
        
        private bool returnRelativeURLsField;
        
        private bool supportCopyMoveOperationsField;
        
        private bool supportExternalGroupsField;
        
        private bool supportDownloadPermissionsField;
        
        private bool supportDeleteSharedLinksPromptField;
        
        private bool supportExternalManageFolderField;
        
        private bool supportSFTPStorageField;
        
        private bool supportPermissionApprovalField;
        
        public string DeviceID {
            get {
                return this.deviceIDField;
            }
            set {
                this.deviceIDField = value;
            }
        }
        
        public string DeviceType {
            get {
                return this.deviceTypeField;
            }
            set {
                this.deviceTypeField = value;
            }
        }
        
        public string AppVersion {
            get {
                return this.appVersionField;
            }
            set {
                this.appVersionField = value;
            }
        }
        
        public string DeviceName {
            get {
                return this.deviceNameField;
            }
            set {
                this.deviceNameField = value;
            }
        }
        
        public string DeviceSystem {
            get {
                return this.deviceSystemField;
            }
            set {
                this.deviceSystemField = value;
            }
        }
        
        public string Credentials {
            get {
                return this.credentialsField;
            }
            set {
                this.credentialsField = value;
            }
        }
        
        public string CredentialsKey {
            get {
                return this.credentialsKeyField;
            }
            set {
                this.credentialsKeyField = value;
            }
        }
        
        public string CAPTCHAToken {
            get {
                return this.cAPTCHATokenField;
            }
            set {
                this.cAPTCHATokenField = value;
            }
        }
        
        public int InvalidUserAttempts {
            get {
                return this.invalidUserAttemptsField;
            }
            set {
                this.invalidUserAttemptsField = value;
            }
        }
        
        public bool IsOAuthKey {
            get {
                return this.isOAuthKeyField;
            }
            set {
                this.isOAuthKeyField = value;
            }
        }
        
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        public HTTPResponseType HTTPResponseType {
            get {
                return this.hTTPResponseTypeField;
            }
            set {
                this.hTTPResponseTypeField = value;
            }
        }
        
        public bool LogoutFromAllDevices {
            get {
                return this.logoutFromAllDevicesField;
            }
            set {
                this.logoutFromAllDevicesField = value;
            }
        }
        
        public bool SupportViewerPermissions {
            get {
                return this.supportViewerPermissionsField;
            }
            set {
                this.supportViewerPermissionsField = value;
            }
        }
        
        public bool SupportESLinks {
            get {
                return this.supportESLinksField;
            }
            set {
                this.supportESLinksField = value;
            }
        }
        
        public bool SupportBackgroundMove {
            get {
                return this.supportBackgroundMoveField;
            }
            set {
                this.supportBackgroundMoveField = value;
            }
        }
        
        public bool ReturnRelativeURLs {
            get {
                return this.returnRelativeURLsField;
            }
            set {
                this.returnRelativeURLsField = value;
            }
        }
        
        public bool SupportCopyMoveOperations {
            get {
                return this.supportCopyMoveOperationsField;
            }
            set {
                this.supportCopyMoveOperationsField = value;
            }
        }
        
        public bool SupportExternalGroups {
            get {
                return this.supportExternalGroupsField;
            }
            set {
                this.supportExternalGroupsField = value;
            }
        }
        
        public bool SupportDownloadPermissions {
            get {
                return this.supportDownloadPermissionsField;
            }
            set {
                this.supportDownloadPermissionsField = value;
            }
        }
        
        public bool SupportDeleteSharedLinksPrompt {
            get {
                return this.supportDeleteSharedLinksPromptField;
            }
            set {
                this.supportDeleteSharedLinksPromptField = value;
            }
        }
        
        public bool SupportExternalManageFolder {
            get {
                return this.supportExternalManageFolderField;
            }
            set {
                this.supportExternalManageFolderField = value;
            }
        }
        
        public bool SupportSFTPStorage {
            get {
                return this.supportSFTPStorageField;
            }
            set {
                this.supportSFTPStorageField = value;
            }
        }
        
        public bool SupportPermissionApproval {
            get {
                return this.supportPermissionApprovalField;
            }
            set {
                this.supportPermissionApprovalField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteExternalRecipientOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateExternalGroupOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetFavoriteItemsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RemoveMyAccessOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateSessionOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ValidateRecipientsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GenerateCAPTCHAOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendEWAPIAlertOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetShareThumbnailInfoOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUploadRequestsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateUploadRequestOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Validate2FAOTPOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Send2FAOTPOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ValidateUploadRequestTitleOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUploadRequestOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateWipeDeviceStatusOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OperationOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteOperationOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CancelOperationOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetZipFilesStatusOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ZipFilesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ZipFileRequestFoldersOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ZipSharedFilesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateSharedInfoOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetShareExSettingsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSharedPathOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSharedStorageOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResendSharedStoragesEmailsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteSharedStoragesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSharedStoragesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FindUsersOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ShareStorageCommonOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateSharedStoragesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ShareStorageOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUsersFromGroupOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUsersFromGroupSharedDriveOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRecipientListOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetUsersToShareOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ShareOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateUploadRequestOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ShareExtendOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ShareExternalOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ShareItemsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ShareInternalOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LoginShareExOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CAPTCHAOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ForgetPasswordOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSettingsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CommonStorageOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSharedListExOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSharedItemInfoOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSharedListOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckInSharedInCoEditFileOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UndoSharedInCoEditFileOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSharedInEditSessionsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateUserStoragePropertiesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetSignUrlOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetOAuthProvidersOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LoginOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LoginExOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CompleteOAuthLoginOptions))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class ESOptions {
        
        private string tokenField;
        
        private bool newErrorCodesField;

        public string Token {
            get {
                return this.tokenField;
            }
            set {
                this.tokenField = value;
            }
        }
        
        public bool NewErrorCodes {
            get {
                return this.newErrorCodesField;
            }
            set {
                this.newErrorCodesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class GetVersionResult {
        
        private string versionField;
        
        private LicenseEditionType editionField;
        
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        public LicenseEditionType Edition {
            get {
                return this.editionField;
            }
            set {
                this.editionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class ESFileInfo {
        
        private string fileUrlField;
        
        private string fileNameField;
        
        private string fullNameField;
        
        private System.DateTime lastModificationTimeField;
        
        private System.DateTime creationTimeField;
        
        private System.DateTime eventTimeField;
        
        private bool isDirectoryField;
        
        private bool isHiddenField;
        
        private string ownerField;
        
        private string newFileUrlField;
        
        private TrackAction actionField;
        
        private int eventIdField;
        
        private string oldFileUrlField;
        
        private bool isDeletedField;
        
        private bool isRestrictedField;
        
        private int cacheTTLField;
        
        private long fileSizeField;
        
        private bool isSharedField;
        
        private bool isSharedAsDriveField;
        
        private bool hasSubFoldersField;
        
        private int foldersCountField;
        
        private int filesCountField;
        
        private int totalFilesField;
        
        private int versionsNumberField;
        
        private string checkedOutByField;
        
        private System.Nullable<System.DateTime> checkedOutAtField;
        
        private bool lockedField;
        
        private bool isCoEditCheckedOutField;
        
        private ViewSupportStatus viewSupportStatusField;
        
        private System.Nullable<UploadRequestStatus> fileRequestFolderStatusField;
        
        private System.Nullable<int> favoriteIdField;
        
        private System.Nullable<int> trackChangesReferenceIdField;
        
        private System.Nullable<int> workflowReferenceIdField;
        
        private System.Nullable<int> workflowPermissionReferenceIdField;
        
        private bool isEditOnlineSupportedField;
        
        private DocumentTag[] tagsField;
        
        private string modifiedByField;

        public string fileUrl {
            get {
                return this.fileUrlField;
            }
            set {
                this.fileUrlField = value;
            }
        }
        
        public string fileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }
        
        public string fullName {
            get {
                return this.fullNameField;
            }
            set {
                this.fullNameField = value;
            }
        }
        
        public System.DateTime lastModificationTime {
            get {
                return this.lastModificationTimeField;
            }
            set {
                this.lastModificationTimeField = value;
            }
        }
        
        public System.DateTime creationTime {
            get {
                return this.creationTimeField;
            }
            set {
                this.creationTimeField = value;
            }
        }
        
        public System.DateTime eventTime {
            get {
                return this.eventTimeField;
            }
            set {
                this.eventTimeField = value;
            }
        }
        
        public bool isDirectory {
            get {
                return this.isDirectoryField;
            }
            set {
                this.isDirectoryField = value;
            }
        }
        
        public bool isHidden {
            get {
                return this.isHiddenField;
            }
            set {
                this.isHiddenField = value;
            }
        }
        
        public string owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        public string newFileUrl {
            get {
                return this.newFileUrlField;
            }
            set {
                this.newFileUrlField = value;
            }
        }
        
        public TrackAction Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public int eventId {
            get {
                return this.eventIdField;
            }
            set {
                this.eventIdField = value;
            }
        }
        
        public string oldFileUrl {
            get {
                return this.oldFileUrlField;
            }
            set {
                this.oldFileUrlField = value;
            }
        }
        
        public bool isDeleted {
            get {
                return this.isDeletedField;
            }
            set {
                this.isDeletedField = value;
            }
        }
        
        public bool isRestricted {
            get {
                return this.isRestrictedField;
            }
            set {
                this.isRestrictedField = value;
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
        
        public long fileSize {
            get {
                return this.fileSizeField;
            }
            set {
                this.fileSizeField = value;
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
        
        public bool IsSharedAsDrive {
            get {
                return this.isSharedAsDriveField;
            }
            set {
                this.isSharedAsDriveField = value;
            }
        }
        
        public bool HasSubFolders {
            get {
                return this.hasSubFoldersField;
            }
            set {
                this.hasSubFoldersField = value;
            }
        }
        
        public int FoldersCount {
            get {
                return this.foldersCountField;
            }
            set {
                this.foldersCountField = value;
            }
        }
        
        public int FilesCount {
            get {
                return this.filesCountField;
            }
            set {
                this.filesCountField = value;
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
        
        public int VersionsNumber {
            get {
                return this.versionsNumberField;
            }
            set {
                this.versionsNumberField = value;
            }
        }
        
        public string CheckedOutBy {
            get {
                return this.checkedOutByField;
            }
            set {
                this.checkedOutByField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> CheckedOutAt {
            get {
                return this.checkedOutAtField;
            }
            set {
                this.checkedOutAtField = value;
            }
        }
        
        public bool Locked {
            get {
                return this.lockedField;
            }
            set {
                this.lockedField = value;
            }
        }
        
        public bool IsCoEditCheckedOut {
            get {
                return this.isCoEditCheckedOutField;
            }
            set {
                this.isCoEditCheckedOutField = value;
            }
        }
        
        public ViewSupportStatus ViewSupportStatus {
            get {
                return this.viewSupportStatusField;
            }
            set {
                this.viewSupportStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<UploadRequestStatus> FileRequestFolderStatus {
            get {
                return this.fileRequestFolderStatusField;
            }
            set {
                this.fileRequestFolderStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> FavoriteId {
            get {
                return this.favoriteIdField;
            }
            set {
                this.favoriteIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> TrackChangesReferenceId {
            get {
                return this.trackChangesReferenceIdField;
            }
            set {
                this.trackChangesReferenceIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> WorkflowReferenceId {
            get {
                return this.workflowReferenceIdField;
            }
            set {
                this.workflowReferenceIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> WorkflowPermissionReferenceId {
            get {
                return this.workflowPermissionReferenceIdField;
            }
            set {
                this.workflowPermissionReferenceIdField = value;
            }
        }
        
        public bool IsEditOnlineSupported {
            get {
                return this.isEditOnlineSupportedField;
            }
            set {
                this.isEditOnlineSupportedField = value;
            }
        }
        
        public DocumentTag[] Tags {
            get {
                return this.tagsField;
            }
            set {
                this.tagsField = value;
            }
        }
        
        public string ModifiedBy {
            get {
                return this.modifiedByField;
            }
            set {
                this.modifiedByField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class DocumentTag {
        
        private int idField;
        
        private string nameField;
        
        private bool isActiveField;
        
        private bool isDefaultField;
        
        private int categoryIdField;
        
        private System.Nullable<int> policyIdField;
        
        private string policyNameField;
        
        private string categoryNameField;
        
        private long documentsCountField;
        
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
        
        public bool IsActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }
        
        public bool IsDefault {
            get {
                return this.isDefaultField;
            }
            set {
                this.isDefaultField = value;
            }
        }
        
        public int CategoryId {
            get {
                return this.categoryIdField;
            }
            set {
                this.categoryIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> PolicyId {
            get {
                return this.policyIdField;
            }
            set {
                this.policyIdField = value;
            }
        }
        
        public string PolicyName {
            get {
                return this.policyNameField;
            }
            set {
                this.policyNameField = value;
            }
        }
        
        public string CategoryName {
            get {
                return this.categoryNameField;
            }
            set {
                this.categoryNameField = value;
            }
        }
        
        public long DocumentsCount {
            get {
                return this.documentsCountField;
            }
            set {
                this.documentsCountField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class OperationResult {
        
        private int[] eventIdsField;
        
        private System.Nullable<System.Guid> backgroundOperationIdField;

        public int[] EventIds {
            get {
                return this.eventIdsField;
            }
            set {
                this.eventIdsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.Guid> BackgroundOperationId {
            get {
                return this.backgroundOperationIdField;
            }
            set {
                this.backgroundOperationIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class DocumentTagCategory {
        
        private int idField;
        
        private string nameField;
        
        private string descriptionField;
        
        private bool isMandatoryField;
        
        private int tagsCountField;
        
        private DocumentTag[] tagsField;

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
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public bool IsMandatory {
            get {
                return this.isMandatoryField;
            }
            set {
                this.isMandatoryField = value;
            }
        }
        
        public int TagsCount {
            get {
                return this.tagsCountField;
            }
            set {
                this.tagsCountField = value;
            }
        }
        
        public DocumentTag[] Tags {
            get {
                return this.tagsField;
            }
            set {
                this.tagsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class RecipientResult {
        
        private string emailField;
        
        private RecipientStatus statusField;

        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        public RecipientStatus Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class GetThumbnailInfoResultItem {
        
        private ThumbnailStatusEnum thumbnailStatusField;
        
        private string thumbnailUrlField;

        public ThumbnailStatusEnum ThumbnailStatus {
            get {
                return this.thumbnailStatusField;
            }
            set {
                this.thumbnailStatusField = value;
            }
        }
        
        public string ThumbnailUrl {
            get {
                return this.thumbnailUrlField;
            }
            set {
                this.thumbnailUrlField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class GetShareThumbnailItemResult {
        
        private int shareIdField;
        
        private GetThumbnailInfoResultItem[] filesField;

        public int ShareId {
            get {
                return this.shareIdField;
            }
            set {
                this.shareIdField = value;
            }
        }
        
        public GetThumbnailInfoResultItem[] Files {
            get {
                return this.filesField;
            }
            set {
                this.filesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class UploadRequest {
        
        private int requestIdField;
        
        private string sessionField;
        
        private string pathField;
        
        private string pathTypeField;
        
        private string ownerNameField;
        
        private string ownerEmailField;
        
        private int recipientIdField;
        
        private string recipientNameField;
        
        private string recipientEmailField;
        
        private string recipientMobileField;
        
        private string fileExtensionsField;
        
        private int numberOfUploadField;
        
        private int remainingUploadsField;
        
        private long fileSizeField;
        
        private System.DateTime createdAtField;
        
        private System.DateTime expireAtField;
        
        private System.Guid guidField;
        
        private string sessionIdField;
        
        private NotificationState notificationStateField;
        
        private int companyIdField;
        
        private bool noExpiryField;
        
        private URRestriction restrictionsField;
        
        private int totalFilesField;
        
        private UploadRequestStatus statusField;
        
        private System.Nullable<int> storageSpaceIdField;
        
        private ShareRecipientType recipientTypeField;
        
        private string driveNameField;
        
        private bool isOTPUsedField;

        public int RequestId {
            get {
                return this.requestIdField;
            }
            set {
                this.requestIdField = value;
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
        
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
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
        
        public string OwnerName {
            get {
                return this.ownerNameField;
            }
            set {
                this.ownerNameField = value;
            }
        }
        
        public string OwnerEmail {
            get {
                return this.ownerEmailField;
            }
            set {
                this.ownerEmailField = value;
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
        
        public string RecipientName {
            get {
                return this.recipientNameField;
            }
            set {
                this.recipientNameField = value;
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
        
        public string RecipientMobile {
            get {
                return this.recipientMobileField;
            }
            set {
                this.recipientMobileField = value;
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
        
        public System.DateTime CreatedAt {
            get {
                return this.createdAtField;
            }
            set {
                this.createdAtField = value;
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
        
        public System.Guid guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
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
        
        public int CompanyId {
            get {
                return this.companyIdField;
            }
            set {
                this.companyIdField = value;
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
        
        public int TotalFiles {
            get {
                return this.totalFilesField;
            }
            set {
                this.totalFilesField = value;
            }
        }
        
        public UploadRequestStatus Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> StorageSpaceId {
            get {
                return this.storageSpaceIdField;
            }
            set {
                this.storageSpaceIdField = value;
            }
        }
        
        public ShareRecipientType RecipientType {
            get {
                return this.recipientTypeField;
            }
            set {
                this.recipientTypeField = value;
            }
        }
        
        public string DriveName {
            get {
                return this.driveNameField;
            }
            set {
                this.driveNameField = value;
            }
        }
        
        public bool IsOTPUsed {
            get {
                return this.isOTPUsedField;
            }
            set {
                this.isOTPUsedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class OperationStatus {
        
        private string resultField;
        
        private string resultNameField;
        
        private string statusField;
        
        private int progressField;
        
        private OperationState stateField;
        
        private System.Guid operationGuidField;
        
        private string storagePathField;
        
        private OperationType operTypeField;
        
        private System.DateTime updatedAtField;
        
        private string operationNameField;
        
        private System.Nullable<int> resultCodeField;

        public string Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
        
        public string ResultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
        
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public int Progress {
            get {
                return this.progressField;
            }
            set {
                this.progressField = value;
            }
        }
        
        public OperationState State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        public System.Guid OperationGuid {
            get {
                return this.operationGuidField;
            }
            set {
                this.operationGuidField = value;
            }
        }
        
        public string StoragePath {
            get {
                return this.storagePathField;
            }
            set {
                this.storagePathField = value;
            }
        }
        
        public OperationType OperType {
            get {
                return this.operTypeField;
            }
            set {
                this.operTypeField = value;
            }
        }
        
        public System.DateTime UpdatedAt {
            get {
                return this.updatedAtField;
            }
            set {
                this.updatedAtField = value;
            }
        }
        
        public string OperationName {
            get {
                return this.operationNameField;
            }
            set {
                this.operationNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
    }
}
