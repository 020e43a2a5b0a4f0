using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Properties;

namespace DorviVio.Windows.Common.EsSearch;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="SearchWSSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESFileInfo))]
[XmlInclude(typeof(ESResult))]
[XmlInclude(typeof(ESOptions))]
public class SearchWS : SoapHttpClientProtocol
{
    private SendOrPostCallback SearchOperationCompleted;

    private SendOrPostCallback GetSearchFileInfoOperationCompleted;

    private bool useDefaultCredentialsSetExplicitly;

    private SoapClientAuthData AuthData { get; set; }

    public SearchWS(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    public SearchWS()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsSearch_SearchWS;
        if ((this.IsLocalFileSystemWebService(this.Url) == true))
        {
            this.UseDefaultCredentials = true;
            this.useDefaultCredentialsSetExplicitly = false;
        }
        else
        {
            this.useDefaultCredentialsSetExplicitly = true;
        }
    }

    public new string Url
    {
        get
        {
            return base.Url;
        }
        set
        {
            if ((((IsLocalFileSystemWebService(base.Url) == true) 
                        && (this.useDefaultCredentialsSetExplicitly == false)) 
                        && (this.IsLocalFileSystemWebService(value) == false)))
            {
                base.UseDefaultCredentials = false;
            }
            base.Url = value;
        }
    }

    public new bool UseDefaultCredentials
    {
        get
        {
            return base.UseDefaultCredentials;
        }
        set
        {
            base.UseDefaultCredentials = value;
            this.useDefaultCredentialsSetExplicitly = true;
        }
    }

    public event SearchCompletedEventHandler SearchCompleted;

    public event GetSearchFileInfoCompletedEventHandler GetSearchFileInfoCompleted;

    [SoapDocumentMethod("http://tempuri.org/Search", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public SearchResult Search(string Query, SearchOptions Options)
    {
        object[] results = this.Invoke("Search", new object[] {
                    Query,
                    Options});
        return ((SearchResult)(results[0]));
    }

    public void SearchAsync(string Query, SearchOptions Options)
    {
        this.SearchAsync(Query, Options, null);
    }

    public void SearchAsync(string Query, SearchOptions Options, object userState)
    {
        if ((this.SearchOperationCompleted == null))
        {
            this.SearchOperationCompleted = new SendOrPostCallback(this.OnSearchOperationCompleted);
        }
        this.InvokeAsync("Search", new object[] {
                    Query,
                    Options}, this.SearchOperationCompleted, userState);
    }

    private void OnSearchOperationCompleted(object arg)
    {
        if ((this.SearchCompleted != null))
        {
            InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
            this.SearchCompleted(this, new SearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    [SoapDocumentMethod("http://tempuri.org/GetSearchFileInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetSearchFileInfoResult GetSearchFileInfo(GetSearchFileInfoOptions Options)
    {
        object[] results = this.Invoke("GetSearchFileInfo", new object[] {
                    Options});
        return ((GetSearchFileInfoResult)(results[0]));
    }

    public void GetSearchFileInfoAsync(GetSearchFileInfoOptions Options)
    {
        this.GetSearchFileInfoAsync(Options, null);
    }

    public void GetSearchFileInfoAsync(GetSearchFileInfoOptions Options, object userState)
    {
        if ((this.GetSearchFileInfoOperationCompleted == null))
        {
            this.GetSearchFileInfoOperationCompleted = new SendOrPostCallback(this.OnGetSearchFileInfoOperationCompleted);
        }
        this.InvokeAsync("GetSearchFileInfo", new object[] {
                    Options}, this.GetSearchFileInfoOperationCompleted, userState);
    }

    private void OnGetSearchFileInfoOperationCompleted(object arg)
    {
        if ((this.GetSearchFileInfoCompleted != null))
        {
            InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
            this.GetSearchFileInfoCompleted(this, new GetSearchFileInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    public new void CancelAsync(object userState)
    {
        base.CancelAsync(userState);
    }

    private bool IsLocalFileSystemWebService(string url)
    {
        if (((url == null) 
                    || (url == string.Empty)))
        {
            return false;
        }
        Uri wsUri = new Uri(url);
        if (((wsUri.Port >= 1024) 
                    && (string.Compare(wsUri.Host, "localHost", StringComparison.OrdinalIgnoreCase) == 0)))
        {
            return true;
        }
        return false;
    }
}

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
public class SearchOptions : CommonStorageOptions
{
    private int pageNumField;

    private int pageSizeField;

    private bool isRecursiveField;

    private bool isTopHitsField;

    private int? driveIdField;

    private string drivePathField;

    private bool sharedDriveField;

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

    public bool IsTopHits
    {
        get
        {
            return isTopHitsField;
        }
        set
        {
            isTopHitsField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public int? DriveId
    {
        get
        {
            return driveIdField;
        }
        set
        {
            driveIdField = value;
        }
    }

    public string DrivePath
    {
        get
        {
            return drivePathField;
        }
        set
        {
            drivePathField = value;
        }
    }

    public bool SharedDrive
    {
        get
        {
            return sharedDriveField;
        }
        set
        {
            sharedDriveField = value;
        }
    }
}

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetSearchFileInfoOptions))]
[XmlInclude(typeof(SearchOptions))]
public class CommonStorageOptions : ESOptions
{
    private bool useDefaultPathDelimiterField;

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

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(CommonStorageOptions))]
[XmlInclude(typeof(GetSearchFileInfoOptions))]
[XmlInclude(typeof(SearchOptions))]
public class ESOptions
{
    private string tokenField;

    private bool newErrorCodesField;

    public string Token
    {
        get
        {
            return tokenField;
        }
        set
        {
            tokenField = value;
        }
    }

    public bool NewErrorCodes
    {
        get
        {
            return newErrorCodesField;
        }
        set
        {
            newErrorCodesField = value;
        }
    }
}

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
public class ESDriveInfo
{
    private int idField;

    private string nameField;

    private bool isSharedField;

    private StorageAccess accessField;

    private StoragePermissionType[] permissionsField;

    public int Id
    {
        get
        {
            return idField;
        }
        set
        {
            idField = value;
        }
    }

    public string Name
    {
        get
        {
            return nameField;
        }
        set
        {
            nameField = value;
        }
    }

    public bool IsShared
    {
        get
        {
            return isSharedField;
        }
        set
        {
            isSharedField = value;
        }
    }

    public StorageAccess Access
    {
        get
        {
            return accessField;
        }
        set
        {
            accessField = value;
        }
    }

    public StoragePermissionType[] Permissions
    {
        get
        {
            return permissionsField;
        }
        set
        {
            permissionsField = value;
        }
    }
}

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
public class DocumentTag
{
    private int idField;

    private string nameField;

    private bool isActiveField;

    private bool isDefaultField;

    private int categoryIdField;

    private int? policyIdField;

    private string policyNameField;

    private string categoryNameField;

    private long documentsCountField;

    public int Id
    {
        get
        {
            return idField;
        }
        set
        {
            idField = value;
        }
    }

    public string Name
    {
        get
        {
            return nameField;
        }
        set
        {
            nameField = value;
        }
    }

    public bool IsActive
    {
        get
        {
            return isActiveField;
        }
        set
        {
            isActiveField = value;
        }
    }

    public bool IsDefault
    {
        get
        {
            return isDefaultField;
        }
        set
        {
            isDefaultField = value;
        }
    }

    public int CategoryId
    {
        get
        {
            return categoryIdField;
        }
        set
        {
            categoryIdField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public int? PolicyId
    {
        get
        {
            return policyIdField;
        }
        set
        {
            policyIdField = value;
        }
    }

    public string PolicyName
    {
        get
        {
            return policyNameField;
        }
        set
        {
            policyNameField = value;
        }
    }

    public string CategoryName
    {
        get
        {
            return categoryNameField;
        }
        set
        {
            categoryNameField = value;
        }
    }

    public long DocumentsCount
    {
        get
        {
            return documentsCountField;
        }
        set
        {
            documentsCountField = value;
        }
    }
}

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(SearchFileInfo))]
public class ESFileInfo
{
    private string fileUrlField;

    private string fileNameField;

    private string fullNameField;

    private DateTime lastModificationTimeField;

    private DateTime creationTimeField;

    private DateTime eventTimeField;

    private bool isDirectoryField;

    private bool isHiddenField;

    private string ownerField;

    private string newFileUrlField;

    private TrackAction actionField;

    private int eventIdField;

    private string oldFileUrlField;

    private bool isDeletedField;

    private bool isRestrictedField;

    private int cacheTTLField;

    private long fileSizeField;

    private bool isSharedField;

    private bool isSharedAsDriveField;

    private bool hasSubFoldersField;

    private int foldersCountField;

    private int filesCountField;

    private int totalFilesField;

    private int versionsNumberField;

    private string checkedOutByField;

    private DateTime? checkedOutAtField;

    private bool lockedField;

    private ViewSupportStatus viewSupportStatusField;

    private UploadRequestStatus? fileRequestFolderStatusField;

    private int? favoriteIdField;

    private int? trackChangesReferenceIdField;

    private int? workflowReferenceIdField;

    private bool isEditOnlineSupportedField;

    private DocumentTag[] tagsField;

    private string modifiedByField;

    public string fileUrl
    {
        get
        {
            return fileUrlField;
        }
        set
        {
            fileUrlField = value;
        }
    }

    public string fileName
    {
        get
        {
            return fileNameField;
        }
        set
        {
            fileNameField = value;
        }
    }

    public string fullName
    {
        get
        {
            return fullNameField;
        }
        set
        {
            fullNameField = value;
        }
    }

    public System.DateTime lastModificationTime
    {
        get
        {
            return lastModificationTimeField;
        }
        set
        {
            lastModificationTimeField = value;
        }
    }

    public System.DateTime creationTime
    {
        get
        {
            return creationTimeField;
        }
        set
        {
            creationTimeField = value;
        }
    }

    public System.DateTime eventTime
    {
        get
        {
            return eventTimeField;
        }
        set
        {
            eventTimeField = value;
        }
    }

    public bool isDirectory
    {
        get
        {
            return isDirectoryField;
        }
        set
        {
            isDirectoryField = value;
        }
    }

    public bool isHidden
    {
        get
        {
            return isHiddenField;
        }
        set
        {
            isHiddenField = value;
        }
    }

    public string owner
    {
        get
        {
            return ownerField;
        }
        set
        {
            ownerField = value;
        }
    }

    public string newFileUrl
    {
        get
        {
            return newFileUrlField;
        }
        set
        {
            newFileUrlField = value;
        }
    }

    public TrackAction Action
    {
        get
        {
            return actionField;
        }
        set
        {
            actionField = value;
        }
    }

    public int eventId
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

    public string oldFileUrl
    {
        get
        {
            return oldFileUrlField;
        }
        set
        {
            oldFileUrlField = value;
        }
    }

    public bool isDeleted
    {
        get
        {
            return isDeletedField;
        }
        set
        {
            isDeletedField = value;
        }
    }

    public bool isRestricted
    {
        get
        {
            return isRestrictedField;
        }
        set
        {
            isRestrictedField = value;
        }
    }

    public int CacheTTL
    {
        get
        {
            return cacheTTLField;
        }
        set
        {
            cacheTTLField = value;
        }
    }

    public long fileSize
    {
        get
        {
            return fileSizeField;
        }
        set
        {
            fileSizeField = value;
        }
    }

    public bool IsShared
    {
        get
        {
            return isSharedField;
        }
        set
        {
            isSharedField = value;
        }
    }

    public bool IsSharedAsDrive
    {
        get
        {
            return isSharedAsDriveField;
        }
        set
        {
            isSharedAsDriveField = value;
        }
    }

    public bool HasSubFolders
    {
        get
        {
            return hasSubFoldersField;
        }
        set
        {
            hasSubFoldersField = value;
        }
    }

    public int FoldersCount
    {
        get
        {
            return foldersCountField;
        }
        set
        {
            foldersCountField = value;
        }
    }

    public int FilesCount
    {
        get
        {
            return filesCountField;
        }
        set
        {
            filesCountField = value;
        }
    }

    public int TotalFiles
    {
        get
        {
            return totalFilesField;
        }
        set
        {
            totalFilesField = value;
        }
    }

    public int VersionsNumber
    {
        get
        {
            return versionsNumberField;
        }
        set
        {
            versionsNumberField = value;
        }
    }

    public string CheckedOutBy
    {
        get
        {
            return checkedOutByField;
        }
        set
        {
            checkedOutByField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public DateTime? CheckedOutAt
    {
        get
        {
            return checkedOutAtField;
        }
        set
        {
            checkedOutAtField = value;
        }
    }

    public bool Locked
    {
        get
        {
            return lockedField;
        }
        set
        {
            lockedField = value;
        }
    }

    public ViewSupportStatus ViewSupportStatus
    {
        get
        {
            return viewSupportStatusField;
        }
        set
        {
            viewSupportStatusField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public UploadRequestStatus? FileRequestFolderStatus
    {
        get
        {
            return fileRequestFolderStatusField;
        }
        set
        {
            fileRequestFolderStatusField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public int? FavoriteId
    {
        get
        {
            return favoriteIdField;
        }
        set
        {
            favoriteIdField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public int? TrackChangesReferenceId
    {
        get
        {
            return trackChangesReferenceIdField;
        }
        set
        {
            trackChangesReferenceIdField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public int? WorkflowReferenceId
    {
        get
        {
            return workflowReferenceIdField;
        }
        set
        {
            workflowReferenceIdField = value;
        }
    }

    public bool IsEditOnlineSupported
    {
        get
        {
            return isEditOnlineSupportedField;
        }
        set
        {
            isEditOnlineSupportedField = value;
        }
    }

    public DocumentTag[] Tags
    {
        get
        {
            return tagsField;
        }
        set
        {
            tagsField = value;
        }
    }

    public string ModifiedBy
    {
        get
        {
            return modifiedByField;
        }
        set
        {
            modifiedByField = value;
        }
    }
}

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
public class SearchFileInfo : ESFileInfo
{
    private ESDriveInfo driveInfoField;

    private string locationField;

    public ESDriveInfo DriveInfo
    {
        get
        {
            return driveInfoField;
        }
        set
        {
            driveInfoField = value;
        }
    }

    public string Location
    {
        get
        {
            return locationField;
        }
        set
        {
            locationField = value;
        }
    }
}

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetSearchFileInfoResult))]
[XmlInclude(typeof(SearchResult))]
public class ESResult
{
    private int resultCodeField;

    private string errorMessageField;

    private string errorDetailsField;

    private string hTMLErrorMessageField;

    private Guid? backgroundOperationIdField;

    private string[] transactionIdsField;

    public int ResultCode
    {
        get
        {
            return resultCodeField;
        }
        set
        {
            resultCodeField = value;
        }
    }

    public string ErrorMessage
    {
        get
        {
            return errorMessageField;
        }
        set
        {
            errorMessageField = value;
        }
    }

    public string ErrorDetails
    {
        get
        {
            return errorDetailsField;
        }
        set
        {
            errorDetailsField = value;
        }
    }

    public string HTMLErrorMessage
    {
        get
        {
            return hTMLErrorMessageField;
        }
        set
        {
            hTMLErrorMessageField = value;
        }
    }

    [XmlElement(IsNullable=true)]
    public Guid? BackgroundOperationId
    {
        get
        {
            return backgroundOperationIdField;
        }
        set
        {
            backgroundOperationIdField = value;
        }
    }

    public string[] TransactionIds
    {
        get
        {
            return transactionIdsField;
        }
        set
        {
            transactionIdsField = value;
        }
    }
}

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
public class GetSearchFileInfoResult : ESResult
{
    private SearchFileInfo resultField;

    public SearchFileInfo Result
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

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
public class SearchResult : ESResult
{
    private SearchFileInfo[] resultField;

    public SearchFileInfo[] Result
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

[GeneratedCode("System.Xml", "4.8.9032.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace="http://tempuri.org/")]
public class GetSearchFileInfoOptions : CommonStorageOptions
{
    private Guid fileIdField;

    public Guid FileId
    {
        get
        {
            return fileIdField;
        }
        set
        {
            fileIdField = value;
        }
    }
}

#pragma warning restore CS1591

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
public class SearchCompletedEventArgs : AsyncCompletedEventArgs
{
    private object[] results;

    internal SearchCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public SearchResult Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((SearchResult)(this.results[0]));
        }
    }
}

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
public class GetSearchFileInfoCompletedEventArgs : AsyncCompletedEventArgs
{
    private object[] results;

    internal GetSearchFileInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public GetSearchFileInfoResult Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((GetSearchFileInfoResult)(this.results[0]));
        }
    }
}
