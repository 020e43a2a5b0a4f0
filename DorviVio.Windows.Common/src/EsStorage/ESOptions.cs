namespace DorviVio.Windows.Common.EsStorage {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetVersionsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetFolderSizeOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateSharedPathOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ValidateFreeSpaceOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetStoragePropertiesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetThumbnailInfoOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetDriveInfoOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CopyMoveFilesToStorageOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RemoveRecycleBinItemsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RestoreRecycleBinItemsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetFileHashOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeleteOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ZipFilesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CommonStorageOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetEditSessionsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddFavoriteItemsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetDocumentsPolicyOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TagDocumentsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CancelPartialUploadOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SwitchToVersionOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckInFileOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UndoCheckOutFileOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckOutFileOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CopyItemsFromSharedOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetRecycleBinItemsOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchInStorageOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetFileInfoOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CopyMoveFilesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateDocumentOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FinishPartialUploadOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GetFilesOptions))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LoginStorageOptions))]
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
}
