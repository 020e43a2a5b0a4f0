using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Properties;

namespace DorviVio.Windows.Common.EsStorage;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="StorageSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
public partial class Storage : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public Storage(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public Storage()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsStorage_Storage;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/Login", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public LoginStorageResult Login(string Username, string Password, string StorageUrl, string StorageType, string Token, LoginStorageOptions Options)
    {
        object[] results = this.Invoke("Login", new object[] {Username, Password, StorageUrl, StorageType, Token, Options});
        return ((LoginStorageResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFileInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFileInfoResult GetFileInfo(string Path, GetFileInfoOptions Options)
    {
        object[] results = this.Invoke("GetFileInfo", new object[] {Path, Options});
        return ((GetFileInfoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CreateFolder", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CreateFolderResult CreateFolder(string Path, ESOptions Options)
    {
        object[] results = this.Invoke("CreateFolder", new object[] {Path, Options});
        return ((CreateFolderResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CreateDocument", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CreateDocumentResult CreateDocument(string Path, CreateDocumentOptions Options)
    {
        object[] results = this.Invoke("CreateDocument", new object[] {Path, Options});
        return ((CreateDocumentResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFilesResult GetFiles(string Path, GetFilesOptions Options)
    {
        object[] results = this.Invoke("GetFiles", new object[] {Path, Options});
        return ((GetFilesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/SearchInStorage", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public SearchInStorageResult SearchInStorage(string Path, string Query, SearchInStorageOptions Options)
    {
        object[] results = this.Invoke("SearchInStorage", new object[] {Path, Query, Options});
        return ((SearchInStorageResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/FinishPartialUpload", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public FinishPartialUploadResult FinishPartialUpload(string Path, FinishPartialUploadOptions Options)
    {
        object[] results = this.Invoke("FinishPartialUpload", new object[] {Path, Options});
        return ((FinishPartialUploadResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetPartialUploadList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetPartialUploadListResult GetPartialUploadList(CommonStorageOptions Options)
    {
        object[] results = this.Invoke("GetPartialUploadList", new object[] {Options});
        return ((GetPartialUploadListResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CancelPartialUpload", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult CancelPartialUpload(CancelPartialUploadOptions Options)
    {
        object[] results = this.Invoke("CancelPartialUpload", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CheckInFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CheckInOutFileResult CheckInFile(CheckInFileOptions Options)
    {
        object[] results = this.Invoke("CheckInFile", new object[] {Options});
        return ((CheckInOutFileResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CheckOutFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CheckInOutFileResult CheckOutFile(CheckOutFileOptions Options)
    {
        object[] results = this.Invoke("CheckOutFile", new object[] {Options});
        return ((CheckInOutFileResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UndoCheckOutFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CheckInOutFileResult UndoCheckOutFile(UndoCheckOutFileOptions Options)
    {
        object[] results = this.Invoke("UndoCheckOutFile", new object[] {Options});
        return ((CheckInOutFileResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CopyFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CopyFileResult CopyFile(string OldPath, string NewPath, CommonStorageOptions Options)
    {
        object[] results = this.Invoke("CopyFile", new object[] {OldPath, NewPath, Options});
        return ((CopyFileResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/MoveFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public MoveFileResult MoveFile(string OldPath, string NewPath, CommonStorageOptions Options)
    {
        object[] results = this.Invoke("MoveFile", new object[] {OldPath, NewPath, Options});
        return ((MoveFileResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CopyMoveFilesToStorage", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CopyMoveFilesToStorageResult CopyMoveFilesToStorage(CopyMoveFilesToStorageOptions Options)
    {
        object[] results = this.Invoke("CopyMoveFilesToStorage", new object[] {Options});
        return ((CopyMoveFilesToStorageResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ZipFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public ZipFilesResult ZipFiles(string Path, string[] Files, ZipFilesOptions Options)
    {
        object[] results = this.Invoke("ZipFiles", new object[] {Path, Files, Options});
        return ((ZipFilesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteFolder", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public DeleteFolderResult DeleteFolder(string Path, DeleteOptions Options)
    {
        object[] results = this.Invoke("DeleteFolder", new object[] {Path, Options});
        return ((DeleteFolderResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public DeleteFileResult DeleteFile(string Path, DeleteOptions Options)
    {
        object[] results = this.Invoke("DeleteFile", new object[] {Path, Options});
        return ((DeleteFileResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetThumbnailInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetThumbnailInfoResult GetThumbnailInfo(GetThumbnailInfoOptions Options)
    {
        object[] results = this.Invoke("GetThumbnailInfo", new object[] {Options});
        return ((GetThumbnailInfoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetRecycleBinItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetRecycleBinItemsResult GetRecycleBinItems(GetRecycleBinItemsOptions Options)
    {
        object[] results = this.Invoke("GetRecycleBinItems", new object[] {Options});
        return ((GetRecycleBinItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/RestoreRecycleBinItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public PartialYesNoResult RestoreRecycleBinItems(RestoreRecycleBinItemsOptions Options)
    {
        object[] results = this.Invoke("RestoreRecycleBinItems", new object[] {Options});
        return ((PartialYesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/RemoveRecycleBinItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public RemoveRecycleBinItemsResult RemoveRecycleBinItems(RemoveRecycleBinItemsOptions Options)
    {
        object[] results = this.Invoke("RemoveRecycleBinItems", new object[] {Options});
        return ((RemoveRecycleBinItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFolderSize", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFolderSizeResult GetFolderSize(GetFolderSizeOptions Options)
    {
        object[] results = this.Invoke("GetFolderSize", new object[] {Options});
        return ((GetFolderSizeResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDriveInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetDriveInfoResult GetDriveInfo(GetDriveInfoOptions Options)
    {
        object[] results = this.Invoke("GetDriveInfo", new object[] {Options});
        return ((GetDriveInfoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CreateSharedPath", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CreateSharedPathResult CreateSharedPath(CreateSharedPathOptions Options)
    {
        object[] results = this.Invoke("CreateSharedPath", new object[] {Options});
        return ((CreateSharedPathResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/TagDocuments", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public TagDocumentsResult TagDocuments(TagDocumentsOptions Options)
    {
        object[] results = this.Invoke("TagDocuments", new object[] {Options});
        return ((TagDocumentsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/AddFavoriteItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public AddFavoriteItemsResult AddFavoriteItems(AddFavoriteItemsOptions Options)
    {
        object[] results = this.Invoke("AddFavoriteItems", new object[] {Options});
        return ((AddFavoriteItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDocumentsPolicy", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetDocumentsPolicyResult GetDocumentsPolicy(GetDocumentsPolicyOptions Options)
    {
        object[] results = this.Invoke("GetDocumentsPolicy", new object[] {Options});
        return ((GetDocumentsPolicyResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CopyItemsFromShared", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult CopyItemsFromShared(CopyItemsFromSharedOptions Options)
    {
        object[] results = this.Invoke("CopyItemsFromShared", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }
}
