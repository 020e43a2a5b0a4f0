namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;
    
    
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
}
