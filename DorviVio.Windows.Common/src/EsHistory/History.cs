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

namespace DorviVio.Windows.Common.EsHistory;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="HistorySoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
[XmlInclude(typeof(ESOptions))]
public partial class History : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public History(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public History()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsHistory_History;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/GetHistory", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetHistoryResult GetHistory(GetHistoryOptions Options)
    {
        object[] results = this.Invoke("GetHistory", new object[] {Options});
        return ((GetHistoryResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ClearHistory", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult ClearHistory(ClearHistoryOptions Options)
    {
        object[] results = this.Invoke("ClearHistory", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }
}
