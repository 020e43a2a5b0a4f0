namespace DorviVio.Windows.Common.EsAD2
{
    using System;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class LoginResult : DorviVio.Windows.Common.Soap.CommonLoginResult {
        
        private string resultField;
        
        private string userFullnameField;
        
        private string userPrincipalNameField;
        
        private string deviceStatusField;
        
        private string publicWebServiceUrlField;
        
        private bool viewOnlySupportedField;
        
        private string secretTokenField;
        
        private HTTPResponseType hTTPResponseTypeField;
        
        private bool supportViewerPermissionsField;
        
        private bool supportESLinksField;
        
        private bool supportUniversalSearchField;
        
        private bool supportExternalGroupsField;
        
        private bool supportFavoritesField;
        
        private bool webEditingEnabledField;
        
        private System.Nullable<int> accessReviewIdField;
        
        private string searchUrlField;
        
        private bool supportTrackChangesField;
        
        private bool supportWorkflowsField;
        
        private bool supportUploadRequestsOnCommonDrivesField;
        
        public string Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
        
        public string UserFullname {
            get {
                return this.userFullnameField;
            }
            set {
                this.userFullnameField = value;
            }
        }
        
        public string UserPrincipalName {
            get {
                return this.userPrincipalNameField;
            }
            set {
                this.userPrincipalNameField = value;
            }
        }
        
        public string DeviceStatus {
            get {
                return this.deviceStatusField;
            }
            set {
                this.deviceStatusField = value;
            }
        }
        
        public string PublicWebServiceUrl {
            get {
                return this.publicWebServiceUrlField;
            }
            set {
                this.publicWebServiceUrlField = value;
            }
        }
        
        public bool ViewOnlySupported {
            get {
                return this.viewOnlySupportedField;
            }
            set {
                this.viewOnlySupportedField = value;
            }
        }
        
        public string SecretToken {
            get {
                return this.secretTokenField;
            }
            set {
                this.secretTokenField = value;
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
        
        public bool SupportUniversalSearch {
            get {
                return this.supportUniversalSearchField;
            }
            set {
                this.supportUniversalSearchField = value;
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
        
        public bool SupportFavorites {
            get {
                return this.supportFavoritesField;
            }
            set {
                this.supportFavoritesField = value;
            }
        }
        
        public bool WebEditingEnabled {
            get {
                return this.webEditingEnabledField;
            }
            set {
                this.webEditingEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> AccessReviewId {
            get {
                return this.accessReviewIdField;
            }
            set {
                this.accessReviewIdField = value;
            }
        }
        
        public string SearchUrl {
            get {
                return this.searchUrlField;
            }
            set {
                this.searchUrlField = value;
            }
        }
        
        public bool SupportTrackChanges {
            get {
                return this.supportTrackChangesField;
            }
            set {
                this.supportTrackChangesField = value;
            }
        }
        
        public bool SupportWorkflows {
            get {
                return this.supportWorkflowsField;
            }
            set {
                this.supportWorkflowsField = value;
            }
        }
        
        public bool SupportUploadRequestsOnCommonDrives {
            get {
                return this.supportUploadRequestsOnCommonDrivesField;
            }
            set {
                this.supportUploadRequestsOnCommonDrivesField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class LoginStorageOptions : ESOptions
    {
        
        private bool sharedStorageField;
        
        private int storageIdField;
        
        private string credentialsField;
        
        public bool SharedStorage {
            get {
                return this.sharedStorageField;
            }
            set {
                this.sharedStorageField = value;
            }
        }
        
        public int StorageId {
            get {
                return this.storageIdField;
            }
            set {
                this.storageIdField = value;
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LoginWSCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal LoginWSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public LoginResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LoginResult)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LoginStorageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal LoginStorageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public LoginStorageResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LoginStorageResult)(this.results[0]));
            }
        }
    }
}
