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

namespace DorviVio.Windows.Common.EsAD2;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="ADSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
[XmlInclude(typeof(ESOptions))]
public partial class AD : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public AD(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public AD()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsAD2_AD;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/LoginWS", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public LoginResult LoginWS(LoginOptions Options)
    {
        object[] results = this.Invoke("LoginWS", new object[] {Options});
        return ((LoginResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/LoginStorage", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public LoginStorageResult LoginStorage(string StorageUrl, string StorageType, string Token, LoginStorageOptions Options)
    {
        object[] results = this.Invoke("LoginStorage", new object[] {StorageUrl, StorageType, Token, Options});
        return ((LoginStorageResult)(results[0]));
    }
}
