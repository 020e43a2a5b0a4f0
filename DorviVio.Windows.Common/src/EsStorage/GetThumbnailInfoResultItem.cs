namespace DorviVio.Windows.Common.EsStorage {
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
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
}
