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

namespace DorviVio.Windows.Common.EsShare;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="DorviVioWSSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
public partial class DorviVioWS : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public DorviVioWS(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public DorviVioWS()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsShare_DorviVioWS;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/Login", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string Login(string Username, string Password, string DeviceSerial, string DeviceType, string AppVersion, bool Relog)
    {
        object[] results = this.Invoke("Login", new object[] {Username, Password, DeviceSerial, DeviceType, AppVersion, Relog});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDeviceStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetDeviceStatus(string Token)
    {
        object[] results = this.Invoke("GetDeviceStatus", new object[] {Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetVersion()
    {
        object[] results = this.Invoke("GetVersion", new object[] {});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetAccountStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetAccountStatusResult GetAccountStatus(string Token)
    {
        object[] results = this.Invoke("GetAccountStatus", new object[] {Token});
        return ((GetAccountStatusResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDefaultSettings", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetDefaultSettings(string Token)
    {
        object[] results = this.Invoke("GetDefaultSettings", new object[] {Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDefaultSettings2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string GetDefaultSettings2(string Token)
    {
        object[] results = this.Invoke("GetDefaultSettings2", new object[] {Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteSharedLink", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string DeleteSharedLink(string ShareIDs, string Token)
    {
        object[] results = this.Invoke("DeleteSharedLink", new object[] {ShareIDs, Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteSharedLink2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string DeleteSharedLink2(string ShareGroup, string Token)
    {
        object[] results = this.Invoke("DeleteSharedLink2", new object[] {ShareGroup, Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ResendEmail", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string ResendEmail(string Token, string SharedIDs)
    {
        object[] results = this.Invoke("ResendEmail", new object[] {Token, SharedIDs});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CreateUploadRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string CreateUploadRequest(string Token, string Session, ExternalRecipient[] Recipients, int NumberOfMinutes, long FileSize, string[] FileExtensions, int NumberOfUpload, bool OtpRequired, string Subject, string Message, bool SendAllNotifications, bool UseCurrentSettings)
    {
        object[] results = this.Invoke("CreateUploadRequest", new object[] {Token, Session, Recipients, NumberOfMinutes, FileSize, FileExtensions, NumberOfUpload, OtpRequired, Subject, Message, SendAllNotifications, UseCurrentSettings});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetUploadRequests", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public UploadRequest[] GetUploadRequests(string Token)
    {
        object[] results = this.Invoke("GetUploadRequests", new object[] {Token});
        return ((UploadRequest[])(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/DeleteUploadRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string DeleteUploadRequest(string Token, int[] RequestIDs)
    {
        object[] results = this.Invoke("DeleteUploadRequest", new object[] {Token, RequestIDs});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ResendRequestEmail", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string ResendRequestEmail(string Token, int[] RequestIDs)
    {
        object[] results = this.Invoke("ResendRequestEmail", new object[] {Token, RequestIDs});
        return ((string)(results[0]));
    }
}
