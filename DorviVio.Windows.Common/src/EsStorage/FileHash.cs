namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class FileHash {
        
        private string[] partialHashField;
        
        private string entireHashField;
        
        private int partSizeField;
        
        private string customHashField;
        
        public string[] PartialHash {
            get {
                return this.partialHashField;
            }
            set {
                this.partialHashField = value;
            }
        }
        
        public string EntireHash {
            get {
                return this.entireHashField;
            }
            set {
                this.entireHashField = value;
            }
        }
        
        public int PartSize {
            get {
                return this.partSizeField;
            }
            set {
                this.partSizeField = value;
            }
        }
        
        public string CustomHash {
            get {
                return this.customHashField;
            }
            set {
                this.customHashField = value;
            }
        }
    }
}
