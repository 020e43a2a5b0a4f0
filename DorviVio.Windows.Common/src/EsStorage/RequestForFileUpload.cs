namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
    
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
}
