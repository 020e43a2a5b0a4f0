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

namespace DorviVio.Windows.Common.EsAD;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="DorviVioADSoap", Namespace="http://tempuri.org/")]
public partial class DorviVioAD : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public DorviVioAD(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public DorviVioAD()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsAD_DorviVioAD;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/LoginWS", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string LoginWS(string DeviceSerial, string DeviceType, string AppVersion)
    {
        object[] results = this.Invoke("LoginWS", new object[] {DeviceSerial, DeviceType, AppVersion});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/LoginMobile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string LoginMobile(string StorageUrl, string StorageType, string Token)
    {
        object[] results = this.Invoke("LoginMobile", new object[] {StorageUrl, StorageType, Token});
        return ((string)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/LoginMobile2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public string LoginMobile2(string StorageUrl, string StorageType, string Token)
    {
        object[] results = this.Invoke("LoginMobile2", new object[] {StorageUrl, StorageType, Token});
        return ((string)(results[0]));
    }
}
