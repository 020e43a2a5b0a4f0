using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsStorage
{
    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class DeleteFolderResult : PromptResult
    {
        private int? eventIdField;

        /// <remarks/>
        [XmlElement(IsNullable = true)]
        public int? EventId
        {
            get
            {
                return eventIdField;
            }
            set
            {
                eventIdField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ZipFilesResult : ESResult
    {
        private string resultField;

        /// <remarks/>
        public string Result
        {
            get
            {
                return resultField;
            }
            set
            {
                resultField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class FinishPartialUploadResult : ESResult
    {
        private bool resultField;

        private string operationGuidField;

        private string resultFileNameField;

        private int? eventIdField;

        private ESFileInfo fileInfoField;

        private string aVAppTitleField;

        /// <remarks/>
        public bool Result
        {
            get
            {
                return resultField;
            }
            set
            {
                resultField = value;
            }
        }

        /// <remarks/>
        public string OperationGuid
        {
            get
            {
                return operationGuidField;
            }
            set
            {
                operationGuidField = value;
            }
        }

        /// <remarks/>
        public string ResultFileName
        {
            get
            {
                return resultFileNameField;
            }
            set
            {
                resultFileNameField = value;
            }
        }

        /// <remarks/>
        [XmlElement(IsNullable = true)]
        public int? EventId
        {
            get
            {
                return eventIdField;
            }
            set
            {
                eventIdField = value;
            }
        }

        /// <remarks/>
        public ESFileInfo FileInfo
        {
            get
            {
                return fileInfoField;
            }
            set
            {
                fileInfoField = value;
            }
        }

        /// <remarks/>
        public string AVAppTitle
        {
            get
            {
                return aVAppTitleField;
            }
            set
            {
                aVAppTitleField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetFilesResult : ESResult
    {
        private ESFileInfo[] resultField;

        private int? lastEventIdField;

        /// <remarks/>
        public ESFileInfo[] Result
        {
            get
            {
                return resultField;
            }
            set
            {
                resultField = value;
            }
        }

        /// <remarks/>
        [XmlElement(IsNullable = true)]
        public int? LastEventId
        {
            get
            {
                return lastEventIdField;
            }
            set
            {
                lastEventIdField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class LoginStorageResult : ESResult
    {
        private string resultField;

        /// <remarks/>
        public string Result
        {
            get
            {
                return resultField;
            }
            set
            {
                resultField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [XmlInclude(typeof(CopySharedFileInfo))]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class SharedFileInfo
    {
        private int shareIDField;

        private string[] fileListField;

        /// <remarks/>
        public int ShareID
        {
            get
            {
                return shareIDField;
            }
            set
            {
                shareIDField = value;
            }
        }

        /// <remarks/>
        public string[] FileList
        {
            get
            {
                return fileListField;
            }
            set
            {
                fileListField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CopySharedFileInfo : SharedFileInfo
    {
        private string[] subFoldersToSkipField;

        /// <remarks/>
        public string[] SubFoldersToSkip
        {
            get
            {
                return subFoldersToSkipField;
            }
            set
            {
                subFoldersToSkipField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetVersionsOptions : ESOptions
    {
        private string pathField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetFolderSizeOptions : ESOptions
    {
        private string pathField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CreateSharedPathOptions : ESOptions
    {
        private string pathField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ValidateFreeSpaceOptions : ESOptions
    {
        private long requiredSpaceField;

        private string pathField;

        /// <remarks/>
        public long RequiredSpace
        {
            get
            {
                return requiredSpaceField;
            }
            set
            {
                requiredSpaceField = value;
            }
        }

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetStoragePropertiesOptions : ESOptions
    {
        private string pathField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetThumbnailInfoOptions : ESOptions
    {
        private string[] fileUrlsField;

        /// <remarks/>
        public string[] FileUrls
        {
            get
            {
                return fileUrlsField;
            }
            set
            {
                fileUrlsField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetDriveInfoOptions : ESOptions
    {
        private bool recalculateUsageField;

        /// <remarks/>
        public bool RecalculateUsage
        {
            get
            {
                return recalculateUsageField;
            }
            set
            {
                recalculateUsageField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CopyMoveFilesToStorageOptions : ESOptions
    {
        private string sourcePathTokenField;

        private string sourcePathField;

        private string pathField;

        private string[] filesField;

        private string[] subFoldersToSkipField;

        private bool moveField;

        /// <remarks/>
        public string SourcePathToken
        {
            get
            {
                return sourcePathTokenField;
            }
            set
            {
                sourcePathTokenField = value;
            }
        }

        /// <remarks/>
        public string SourcePath
        {
            get
            {
                return sourcePathField;
            }
            set
            {
                sourcePathField = value;
            }
        }

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        public string[] Files
        {
            get
            {
                return filesField;
            }
            set
            {
                filesField = value;
            }
        }

        /// <remarks/>
        public string[] SubFoldersToSkip
        {
            get
            {
                return subFoldersToSkipField;
            }
            set
            {
                subFoldersToSkipField = value;
            }
        }

        /// <remarks/>
        public bool Move
        {
            get
            {
                return moveField;
            }
            set
            {
                moveField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RecycleBinItem
    {
        private string urlField;

        private bool isFolderField;

        /// <remarks/>
        public string Url
        {
            get
            {
                return urlField;
            }
            set
            {
                urlField = value;
            }
        }

        /// <remarks/>
        public bool IsFolder
        {
            get
            {
                return isFolderField;
            }
            set
            {
                isFolderField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RemoveRecycleBinItemsOptions : ESOptions
    {
        private RecycleBinItem[] itemsField;

        private bool removeAllField;

        /// <remarks/>
        public RecycleBinItem[] Items
        {
            get
            {
                return itemsField;
            }
            set
            {
                itemsField = value;
            }
        }

        /// <remarks/>
        public bool RemoveAll
        {
            get
            {
                return removeAllField;
            }
            set
            {
                removeAllField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class RestoreRecycleBinItemsOptions : ESOptions
    {
        private RecycleBinItem[] itemsField;

        private bool overwriteField;

        /// <remarks/>
        public RecycleBinItem[] Items
        {
            get
            {
                return itemsField;
            }
            set
            {
                itemsField = value;
            }
        }

        /// <remarks/>
        public bool Overwrite
        {
            get
            {
                return overwriteField;
            }
            set
            {
                overwriteField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetFileHashOptions : ESOptions
    {
        private int partSizeField;

        private bool tempFileField;

        /// <remarks/>
        public int PartSize
        {
            get
            {
                return partSizeField;
            }
            set
            {
                partSizeField = value;
            }
        }

        /// <remarks/>
        public bool TempFile
        {
            get
            {
                return tempFileField;
            }
            set
            {
                tempFileField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class DeleteOptions : ESOptions
    {
        private bool confirmedField;

        /// <remarks/>
        public bool Confirmed
        {
            get
            {
                return confirmedField;
            }
            set
            {
                confirmedField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ZipFilesOptions : ESOptions
    {
        private string zipNameField;

        private string zipSecretKeyField;

        private bool keepInStorageField;

        /// <remarks/>
        public string ZipName
        {
            get
            {
                return zipNameField;
            }
            set
            {
                zipNameField = value;
            }
        }

        /// <remarks/>
        public string ZipSecretKey
        {
            get
            {
                return zipSecretKeyField;
            }
            set
            {
                zipSecretKeyField = value;
            }
        }

        /// <remarks/>
        public bool KeepInStorage
        {
            get
            {
                return keepInStorageField;
            }
            set
            {
                keepInStorageField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [XmlInclude(typeof(GetEditSessionsOptions))]
    [XmlInclude(typeof(AddFavoriteItemsOptions))]
    [XmlInclude(typeof(GetDocumentsPolicyOptions))]
    [XmlInclude(typeof(TagDocumentsOptions))]
    [XmlInclude(typeof(CancelPartialUploadOptions))]
    [XmlInclude(typeof(SwitchToVersionOptions))]
    [XmlInclude(typeof(CheckInFileOptions))]
    [XmlInclude(typeof(UndoCheckOutFileOptions))]
    [XmlInclude(typeof(CheckOutFileOptions))]
    [XmlInclude(typeof(CopyItemsFromSharedOptions))]
    [XmlInclude(typeof(GetRecycleBinItemsOptions))]
    [XmlInclude(typeof(SearchInStorageOptions))]
    [XmlInclude(typeof(GetFileInfoOptions))]
    [XmlInclude(typeof(CopyMoveFilesOptions))]
    [XmlInclude(typeof(CreateDocumentOptions))]
    [XmlInclude(typeof(FinishPartialUploadOptions))]
    [XmlInclude(typeof(GetFilesOptions))]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CommonStorageOptions : ESOptions
    {
        private bool useDefaultPathDelimiterField;

        /// <remarks/>
        public bool UseDefaultPathDelimiter
        {
            get
            {
                return useDefaultPathDelimiterField;
            }
            set
            {
                useDefaultPathDelimiterField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetEditSessionsOptions : CommonStorageOptions
    {
        private string pathField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class AddFavoriteItemsOptions : CommonStorageOptions
    {
        private string pathField;

        private string[] itemsField;

        private int? favoriteFolderIdField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        public string[] Items
        {
            get
            {
                return itemsField;
            }
            set
            {
                itemsField = value;
            }
        }

        /// <remarks/>
        [XmlElement(IsNullable = true)]
        public int? FavoriteFolderId
        {
            get
            {
                return favoriteFolderIdField;
            }
            set
            {
                favoriteFolderIdField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetDocumentsPolicyOptions : CommonStorageOptions
    {
        private string pathField;

        private string[] filesField;

        private bool validateIsShareEnabledField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        public string[] Files
        {
            get
            {
                return filesField;
            }
            set
            {
                filesField = value;
            }
        }

        /// <remarks/>
        public bool ValidateIsShareEnabled
        {
            get
            {
                return validateIsShareEnabledField;
            }
            set
            {
                validateIsShareEnabledField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class TagDocumentsOptions : CommonStorageOptions
    {
        private string pathField;

        private string[] filesField;

        private int[] tagIDsField;

        private int[] clearCategoriesField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        public string[] Files
        {
            get
            {
                return filesField;
            }
            set
            {
                filesField = value;
            }
        }

        /// <remarks/>
        public int[] TagIDs
        {
            get
            {
                return tagIDsField;
            }
            set
            {
                tagIDsField = value;
            }
        }

        /// <remarks/>
        public int[] ClearCategories
        {
            get
            {
                return clearCategoriesField;
            }
            set
            {
                clearCategoriesField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CancelPartialUploadOptions : CommonStorageOptions
    {
        private string pathField;

        private int? partialUploadIdField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        [XmlElement(IsNullable = true)]
        public int? PartialUploadId
        {
            get
            {
                return partialUploadIdField;
            }
            set
            {
                partialUploadIdField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class SwitchToVersionOptions : CommonStorageOptions
    {
        private string pathField;

        private string versionField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        public string Version
        {
            get
            {
                return versionField;
            }
            set
            {
                versionField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CheckInFileOptions : CommonStorageOptions
    {
        private string pathField;

        private string notesField;

        private bool retainCheckOutField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        public string Notes
        {
            get
            {
                return notesField;
            }
            set
            {
                notesField = value;
            }
        }

        /// <remarks/>
        public bool RetainCheckOut
        {
            get
            {
                return retainCheckOutField;
            }
            set
            {
                retainCheckOutField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class UndoCheckOutFileOptions : CommonStorageOptions
    {
        private string pathField;

        private Guid? editOperationGuidField;

        private bool discardOnlyAutoCheckoutField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }

        /// <remarks/>
        [XmlElement(IsNullable = true)]
        public Guid? EditOperationGuid
        {
            get
            {
                return editOperationGuidField;
            }
            set
            {
                editOperationGuidField = value;
            }
        }

        /// <remarks/>
        public bool DiscardOnlyAutoCheckout
        {
            get
            {
                return discardOnlyAutoCheckoutField;
            }
            set
            {
                discardOnlyAutoCheckoutField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CheckOutFileOptions : CommonStorageOptions
    {
        private string pathField;

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CopyItemsFromSharedOptions : CommonStorageOptions
    {
        private CopySharedFileInfo[] itemsField;

        private string pathField;

        /// <remarks/>
        public CopySharedFileInfo[] Items
        {
            get
            {
                return itemsField;
            }
            set
            {
                itemsField = value;
            }
        }

        /// <remarks/>
        public string Path
        {
            get
            {
                return pathField;
            }
            set
            {
                pathField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetRecycleBinItemsOptions : CommonStorageOptions
    {
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class SearchInStorageOptions : CommonStorageOptions
    {
        private int pageNumField;

        private int pageSizeField;

        private bool isRecursiveField;

        private bool calculateFolderSizeField;

        private bool getFileVersionsInfoField;

        /// <remarks/>
        public int PageNum
        {
            get
            {
                return pageNumField;
            }
            set
            {
                pageNumField = value;
            }
        }

        /// <remarks/>
        public int PageSize
        {
            get
            {
                return pageSizeField;
            }
            set
            {
                pageSizeField = value;
            }
        }

        /// <remarks/>
        public bool IsRecursive
        {
            get
            {
                return isRecursiveField;
            }
            set
            {
                isRecursiveField = value;
            }
        }

        /// <remarks/>
        public bool CalculateFolderSize
        {
            get
            {
                return calculateFolderSizeField;
            }
            set
            {
                calculateFolderSizeField = value;
            }
        }

        /// <remarks/>
        public bool GetFileVersionsInfo
        {
            get
            {
                return getFileVersionsInfoField;
            }
            set
            {
                getFileVersionsInfoField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class GetFileInfoOptions : CommonStorageOptions
    {
        private bool isFileSignatureField;

        /// <remarks/>
        public bool IsFileSignature
        {
            get
            {
                return isFileSignatureField;
            }
            set
            {
                isFileSignatureField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CopyMoveFilesOptions : CommonStorageOptions
    {
        private bool isMoveField;

        private string sourcePathField;

        private string destinationPathField;

        private string[] filesField;

        private string[] subFoldersToSkipField;

        /// <remarks/>
        public bool IsMove
        {
            get
            {
                return isMoveField;
            }
            set
            {
                isMoveField = value;
            }
        }

        /// <remarks/>
        public string SourcePath
        {
            get
            {
                return sourcePathField;
            }
            set
            {
                sourcePathField = value;
            }
        }

        /// <remarks/>
        public string DestinationPath
        {
            get
            {
                return destinationPathField;
            }
            set
            {
                destinationPathField = value;
            }
        }

        /// <remarks/>
        public string[] Files
        {
            get
            {
                return filesField;
            }
            set
            {
                filesField = value;
            }
        }

        /// <remarks/>
        public string[] SubFoldersToSkip
        {
            get
            {
                return subFoldersToSkipField;
            }
            set
            {
                subFoldersToSkipField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CreateDocumentOptions : CommonStorageOptions
    {
        private string documentKeyField;

        private int[] documentTagsField;

        private int[] clearCategoriesField;

        /// <remarks/>
        public string DocumentKey
        {
            get
            {
                return documentKeyField;
            }
            set
            {
                documentKeyField = value;
            }
        }

        /// <remarks/>
        public int[] DocumentTags
        {
            get
            {
                return documentTagsField;
            }
            set
            {
                documentTagsField = value;
            }
        }

        /// <remarks/>
        public int[] ClearCategories
        {
            get
            {
                return clearCategoriesField;
            }
            set
            {
                clearCategoriesField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class FinishPartialUploadOptions : CommonStorageOptions
    {
        private int partSizeField;

        private string[] mD5Field;

        private long lastModificationUnixTimeField;

        private int[] documentTagsField;

        private int[] clearTagCategoriesField;

        private bool isDeltaField;

        private bool isFileSignatureField;

        /// <remarks/>
        public int PartSize
        {
            get
            {
                return partSizeField;
            }
            set
            {
                partSizeField = value;
            }
        }

        /// <remarks/>
        public string[] MD5
        {
            get
            {
                return mD5Field;
            }
            set
            {
                mD5Field = value;
            }
        }

        /// <remarks/>
        public long LastModificationUnixTime
        {
            get
            {
                return lastModificationUnixTimeField;
            }
            set
            {
                lastModificationUnixTimeField = value;
            }
        }

        /// <remarks/>
        public int[] DocumentTags
        {
            get
            {
                return documentTagsField;
            }
            set
            {
                documentTagsField = value;
            }
        }

        /// <remarks/>
        public int[] ClearTagCategories
        {
            get
            {
                return clearTagCategoriesField;
            }
            set
            {
                clearTagCategoriesField = value;
            }
        }

        /// <remarks/>
        public bool IsDelta
        {
            get
            {
                return isDeltaField;
            }
            set
            {
                isDeltaField = value;
            }
        }

        /// <remarks/>
        public bool IsFileSignature
        {
            get
            {
                return isFileSignatureField;
            }
            set
            {
                isFileSignatureField = value;
            }
        }
    }
}
