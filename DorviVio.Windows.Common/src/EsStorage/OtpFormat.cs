namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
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
}
