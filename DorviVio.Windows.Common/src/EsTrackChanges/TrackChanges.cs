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

namespace DorviVio.Windows.Common.EsTrackChanges;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="TrackChangesSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
[XmlInclude(typeof(ESOptions))]
public partial class TrackChanges : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public TrackChanges(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public TrackChanges()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsTrackChanges_TrackChanges;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/GetTrackChangesItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetTrackChangesItemsResult GetTrackChangesItems(CommonStorageOptions Options)
    {
        object[] results = this.Invoke("GetTrackChangesItems", new object[] {Options});
        return ((GetTrackChangesItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetTrackChangesItem", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetTrackChangesItemResult GetTrackChangesItem(GetTrackChangesItemOptions Options)
    {
        object[] results = this.Invoke("GetTrackChangesItem", new object[] {Options});
        return ((GetTrackChangesItemResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/CreateTrackChangesItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public CreateTrackChangesItemsResult CreateTrackChangesItems(CreateTrackChangesItemsOptions Options)
    {
        object[] results = this.Invoke("CreateTrackChangesItems", new object[] {Options});
        return ((CreateTrackChangesItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UpdateTrackChangesItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult UpdateTrackChangesItems(UpdateTrackChangesItemsOptions Options)
    {
        object[] results = this.Invoke("UpdateTrackChangesItems", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetTrackChangesActivity", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetTrackChangesActivityResult GetTrackChangesActivity(GetTrackChangesActivityOptions Options)
    {
        object[] results = this.Invoke("GetTrackChangesActivity", new object[] {Options});
        return ((GetTrackChangesActivityResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetTrackChangesActivityDriveItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetTrackChangesActivityDriveItemsResult GetTrackChangesActivityDriveItems(GetTrackChangesActivityDriveItemsOptions Options)
    {
        object[] results = this.Invoke("GetTrackChangesActivityDriveItems", new object[] {Options});
        return ((GetTrackChangesActivityDriveItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetTrackChangesActivityUsers", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetTrackChangesActivityUsersResult GetTrackChangesActivityUsers(GetTrackChangesActivityUsersOptions Options)
    {
        object[] results = this.Invoke("GetTrackChangesActivityUsers", new object[] {Options});
        return ((GetTrackChangesActivityUsersResult)(results[0]));
    }
}
