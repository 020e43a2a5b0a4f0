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

namespace DorviVio.Windows.Common.EsMobile;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="DorviVioMobileSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
public partial class DorviVioMobile : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public DorviVioMobile(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public DorviVioMobile()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsMobile_DorviVioMobile;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/Login", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string Login(string Username, string Password, string StorageUrl, string StorageType, string Token)
    {
        object[] results = this.Invoke("Login", new object[] {Username, Password, StorageUrl, StorageType, Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/Login2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string Login2(string Username, string Password, string StorageUrl, string StorageType, string Token)
    {
        object[] results = this.Invoke("Login2", new object[] {Username, Password, StorageUrl, StorageType, Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/LoginEx", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string LoginEx(string Token, string UploadRequestId)
    {
        object[] results = this.Invoke("LoginEx", new object[] {Token, UploadRequestId});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetFiles(string Token, string Path, bool IsRecursive, bool CalculateFolderSize)
    {
        object[] results = this.Invoke("GetFiles", new object[] {Token, Path, IsRecursive, CalculateFolderSize});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFiles2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetFiles2(string Token, string Path, bool IsRecursive, bool CalculateFolderSize)
    {
        object[] results = this.Invoke("GetFiles2", new object[] {Token, Path, IsRecursive, CalculateFolderSize});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFiles3", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFilesResult GetFiles3(string Token, string Path, bool IsRecursive, bool CalculateFolderSize)
    {
        object[] results = this.Invoke("GetFiles3", new object[] {Token, Path, IsRecursive, CalculateFolderSize});
        return ((GetFilesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFileChangesInLastXSec", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetFileChangesInLastXSec(string Token, string Path, bool IsRecursive, long Interval, bool CalculateFolderSize)
    {
        object[] results = this.Invoke("GetFileChangesInLastXSec", new object[] {Token, Path, IsRecursive, Interval, CalculateFolderSize});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFileChangesInLastXSec2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetFileChangesInLastXSec2(string Token, string Path, bool IsRecursive, long Interval, bool CalculateFolderSize)
    {
        object[] results = this.Invoke("GetFileChangesInLastXSec2", new object[] {Token, Path, IsRecursive, Interval, CalculateFolderSize});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFileChangesInLastXSec3", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFilesResult GetFileChangesInLastXSec3(string Token, string Path, bool IsRecursive, long Interval, bool CalculateFolderSize)
    {
        object[] results = this.Invoke("GetFileChangesInLastXSec3", new object[] {Token, Path, IsRecursive, Interval, CalculateFolderSize});
        return ((GetFilesResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ValidateName", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string ValidateName(string Token, string Name)
    {
        object[] results = this.Invoke("ValidateName", new object[] {Token, Name});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFileInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetFileInfo(string Token, string Path)
    {
        object[] results = this.Invoke("GetFileInfo", new object[] {Token, Path});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFileInfo3", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFileInfoResult GetFileInfo3(string Token, string Path)
    {
        object[] results = this.Invoke("GetFileInfo3", new object[] {Token, Path});
        return ((GetFileInfoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetFileHash", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetFileHashResult GetFileHash(string Token, string Path, int PartSize, bool TempFile)
    {
        object[] results = this.Invoke("GetFileHash", new object[] {Token, Path, PartSize, TempFile});
        return ((GetFileHashResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CopyFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string CopyFile(string Token, string Path, string NewPath)
    {
        object[] results = this.Invoke("CopyFile", new object[] {Token, Path, NewPath});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CopyFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string CopyFiles(string Token, string[] Files, string SourcePath, string DestinationPath)
    {
        object[] results = this.Invoke("CopyFiles", new object[] {Token, Files, SourcePath, DestinationPath});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/MoveFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string MoveFiles(string Token, string[] Files, string SourcePath, string DestinationPath)
    {
        object[] results = this.Invoke("MoveFiles", new object[] {Token, Files, SourcePath, DestinationPath});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CancelPartialUpload", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string CancelPartialUpload(string Token, string Path)
    {
        object[] results = this.Invoke("CancelPartialUpload", new object[] {Token, Path});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/FinishPartialUpload", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string FinishPartialUpload(string Token, string Path, int PartSize, string[] MD5)
    {
        object[] results = this.Invoke("FinishPartialUpload", new object[] {Token, Path, PartSize, MD5});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetVersions", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public StorageVersionInfo[] GetVersions(string Token, string Path)
    {
        object[] results = this.Invoke("GetVersions", new object[] {Token, Path});
        return ((StorageVersionInfo[])(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/SwitchToVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string SwitchToVersion(string Token, string Path, string Version)
    {
        object[] results = this.Invoke("SwitchToVersion", new object[] {Token, Path, Version});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetPermissions", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetPermissionsResult GetPermissions(string Token, string Path)
    {
        object[] results = this.Invoke("GetPermissions", new object[] {Token, Path});
        return ((GetPermissionsResult)(results[0]));
    }
}
