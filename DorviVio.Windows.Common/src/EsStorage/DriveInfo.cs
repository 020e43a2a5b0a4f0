namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class DriveInfo {
        
        private int capacityField;
        
        private double capacityUsedField;
        
        private DriveFlags flagsField;

        private System.DateTime? calculatedAtField;

        private long capacityUsedBytesField;
        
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
        
        public DriveFlags Flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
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
    }
}
