namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class StorageProp {
        
        private string storageTypeField;
        
        private long minPartSizeField;
        
        private long maxPartSizeField;
        
        private bool isSupportPartialUploadField;
        
        private long defaultPartSizeField;
        
        private bool isDeltaSyncSupportedField;
        
        public string StorageType {
            get {
                return this.storageTypeField;
            }
            set {
                this.storageTypeField = value;
            }
        }
        
        public long MinPartSize {
            get {
                return this.minPartSizeField;
            }
            set {
                this.minPartSizeField = value;
            }
        }
        
        public long MaxPartSize {
            get {
                return this.maxPartSizeField;
            }
            set {
                this.maxPartSizeField = value;
            }
        }
        
        public bool IsSupportPartialUpload {
            get {
                return this.isSupportPartialUploadField;
            }
            set {
                this.isSupportPartialUploadField = value;
            }
        }
        
        public long DefaultPartSize {
            get {
                return this.defaultPartSizeField;
            }
            set {
                this.defaultPartSizeField = value;
            }
        }
        
        public bool IsDeltaSyncSupported {
            get {
                return this.isDeltaSyncSupportedField;
            }
            set {
                this.isDeltaSyncSupportedField = value;
            }
        }
    }
}
