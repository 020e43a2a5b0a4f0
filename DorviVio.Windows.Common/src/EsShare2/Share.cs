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

namespace DorviVio.Windows.Common.EsShare2;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="ShareSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
public partial class Share : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public Share(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public Share()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsShare2_Share;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/CreateSession", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CreateSessionResult CreateSession(CreateSessionOptions Options)
    {
        object[] results = this.Invoke("CreateSession", new object[] {Options});
        return ((CreateSessionResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/Login", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public LoginResult Login(string Username, string Password, LoginOptions Options)
    {
        object[] results = this.Invoke("Login", new object[] {Username, Password, Options});
        return ((LoginResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CompleteOAuthLogin", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CompleteOAuthLoginResult CompleteOAuthLogin(CompleteOAuthLoginOptions Options)
    {
        object[] results = this.Invoke("CompleteOAuthLogin", new object[] {Options});
        return ((CompleteOAuthLoginResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/Logout", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult Logout(ESOptions Options)
    {
        object[] results = this.Invoke("Logout", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetOAuthProviders", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetOAuthProvidersResult GetOAuthProviders(GetOAuthProvidersOptions Options)
    {
        object[] results = this.Invoke("GetOAuthProviders", new object[] {Options});
        return ((GetOAuthProvidersResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ShareItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public ShareItemsResult ShareItems(ShareItemsOptions Options)
    {
        object[] results = this.Invoke("ShareItems", new object[] {Options});
        return ((ShareItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UpdateSharedInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult UpdateSharedInfo(UpdateSharedInfoOptions Options)
    {
        object[] results = this.Invoke("UpdateSharedInfo", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CreateUploadRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CreateUploadRequestResult CreateUploadRequest(CreateUploadRequestOptions Options, ExternalRecipient[] Recipients, string Session)
    {
        object[] results = this.Invoke("CreateUploadRequest", new object[] {Options, Recipients, Session});
        return ((CreateUploadRequestResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UpdateUploadRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult UpdateUploadRequest(UpdateUploadRequestOptions Options)
    {
        object[] results = this.Invoke("UpdateUploadRequest", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetUploadRequests", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetUploadRequestsResult GetUploadRequests(GetUploadRequestsOptions Options)
    {
        object[] results = this.Invoke("GetUploadRequests", new object[] {Options});
        return ((GetUploadRequestsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CreateExternalGroup", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public IntegerResult CreateExternalGroup(CreateExternalGroupOptions Options)
    {
        object[] results = this.Invoke("CreateExternalGroup", new object[] {Options});
        return ((IntegerResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteExternalRecipient", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult DeleteExternalRecipient(DeleteExternalRecipientOptions Options)
    {
        object[] results = this.Invoke("DeleteExternalRecipient", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetUsersFromGroup", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetUsersFromGroupResult GetUsersFromGroup(GetUsersFromGroupOptions Options)
    {
        object[] results = this.Invoke("GetUsersFromGroup", new object[] {Options});
        return ((GetUsersFromGroupResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetUsersToShare", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetUsersToShareResult GetUsersToShare(GetUsersToShareOptions Options)
    {
        object[] results = this.Invoke("GetUsersToShare", new object[] {Options});
        return ((GetUsersToShareResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetRecipientList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetRecipientListResult GetRecipientList(GetRecipientListOptions Options)
    {
        object[] results = this.Invoke("GetRecipientList", new object[] {Options});
        return ((GetRecipientListResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetSharedList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetSharedListResult GetSharedList(GetSharedListOptions Options)
    {
        object[] results = this.Invoke("GetSharedList", new object[] {Options});
        return ((GetSharedListResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetSharedStorages", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetSharedStoragesResult GetSharedStorages(GetSharedStoragesOptions Options)
    {
        object[] results = this.Invoke("GetSharedStorages", new object[] {Options});
        return ((GetSharedStoragesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDistinctSharedStorages", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetDistinctSharedStoragesResult GetDistinctSharedStorages(ESOptions Options)
    {
        object[] results = this.Invoke("GetDistinctSharedStorages", new object[] {Options});
        return ((GetDistinctSharedStoragesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ShareStorage", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult ShareStorage(string StorageUrl, string StorageType, ShareStorageOptions Options)
    {
        object[] results = this.Invoke("ShareStorage", new object[] {StorageUrl, StorageType, Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UpdateSharedStorages", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult UpdateSharedStorages(UpdateSharedStoragesOptions Options)
    {
        object[] results = this.Invoke("UpdateSharedStorages", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteSharedStorages", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult DeleteSharedStorages(DeleteSharedStoragesOptions Options)
    {
        object[] results = this.Invoke("DeleteSharedStorages", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ResendSharedStoragesEmails", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult ResendSharedStoragesEmails(ResendSharedStoragesEmailsOptions Options)
    {
        object[] results = this.Invoke("ResendSharedStoragesEmails", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/RemoveMyAccess", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult RemoveMyAccess(RemoveMyAccessOptions Options)
    {
        object[] results = this.Invoke("RemoveMyAccess", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ZipSharedFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public ZipFilesResult ZipSharedFiles(ZipSharedFilesOptions Options)
    {
        object[] results = this.Invoke("ZipSharedFiles", new object[] {Options});
        return ((ZipFilesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ZipFileRequestFolders", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public ZipFilesResult ZipFileRequestFolders(ZipFileRequestFoldersOptions Options)
    {
        object[] results = this.Invoke("ZipFileRequestFolders", new object[] {Options});
        return ((ZipFilesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetOperationStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetOperationStatusResult GetOperationStatus(OperationOptions Options)
    {
        object[] results = this.Invoke("GetOperationStatus", new object[] {Options});
        return ((GetOperationStatusResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CancelOperation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult CancelOperation(CancelOperationOptions Options)
    {
        object[] results = this.Invoke("CancelOperation", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetOperationResult", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetOperationResultResult GetOperationResult(OperationOptions Options)
    {
        object[] results = this.Invoke("GetOperationResult", new object[] {Options});
        return ((GetOperationResultResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetThumbnailInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetShareThumbnailInfoResult GetThumbnailInfo(GetShareThumbnailInfoOptions Options)
    {
        object[] results = this.Invoke("GetThumbnailInfo", new object[] {Options});
        return ((GetShareThumbnailInfoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetSharedPath", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetSharedPathResult GetSharedPath(GetSharedPathOptions Options)
    {
        object[] results = this.Invoke("GetSharedPath", new object[] {Options});
        return ((GetSharedPathResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDocumentTags", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetDocumentTagsResult GetDocumentTags(ESOptions Options)
    {
        object[] results = this.Invoke("GetDocumentTags", new object[] {Options});
        return ((GetDocumentTagsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetCheckedOutFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetCheckedOutFilesResult GetCheckedOutFiles(ESOptions Options)
    {
        object[] results = this.Invoke("GetCheckedOutFiles", new object[] {Options});
        return ((GetCheckedOutFilesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFavoritesAll", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFavoritesResult GetFavoritesAll(string Token)
    {
        object[] results = this.Invoke("GetFavoritesAll", new object[] {Token});
        return ((GetFavoritesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteFavoriteItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult DeleteFavoriteItems(string Token, int[] Ids)
    {
        object[] results = this.Invoke("DeleteFavoriteItems", new object[] {Token, Ids});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UpdateUserStorageProperties", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult UpdateUserStorageProperties(UpdateUserStoragePropertiesOptions Options)
    {
        object[] results = this.Invoke("UpdateUserStorageProperties", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }
}
