namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class LoginStorageOptions : ESOptions {
        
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
}
