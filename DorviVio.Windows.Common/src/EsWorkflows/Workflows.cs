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

namespace DorviVio.Windows.Common.EsWorkflows;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="WorkflowsSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
[XmlInclude(typeof(ESOptions))]
public partial class Workflows : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public Workflows(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public Workflows()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_EsWorkflows_Workflows;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/CreateWorkflow", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public ESResult CreateWorkflow(CreateWorkflowOptions Options)
    {
        object[] results = this.Invoke("CreateWorkflow", new object[] {Options});
        return ((ESResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UpdateWorkflows", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult UpdateWorkflows(UpdateWorkflowsOptions Options)
    {
        object[] results = this.Invoke("UpdateWorkflows", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetWorkflowList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetWorkflowListResult GetWorkflowList(ESOptions Options)
    {
        object[] results = this.Invoke("GetWorkflowList", new object[] {Options});
        return ((GetWorkflowListResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetApproverList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetApproverListResult GetApproverList(GetApproverListOptions Options)
    {
        object[] results = this.Invoke("GetApproverList", new object[] {Options});
        return ((GetApproverListResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetWorkflowById", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetWorkflowByIdResult GetWorkflowById(GetWorkflowByIdOptions Options)
    {
        object[] results = this.Invoke("GetWorkflowById", new object[] {Options});
        return ((GetWorkflowByIdResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetDocumentsShareWorkflow", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetDocumentsShareWorkflowResult GetDocumentsShareWorkflow(GetDocumentsShareWorkflowOptions Options)
    {
        object[] results = this.Invoke("GetDocumentsShareWorkflow", new object[] {Options});
        return ((GetDocumentsShareWorkflowResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/GetShareApprovalItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetShareApprovalItemsResult GetShareApprovalItems(CommonStorageOptions Options)
    {
        object[] results = this.Invoke("GetShareApprovalItems", new object[] {Options});
        return ((GetShareApprovalItemsResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ResendApprovalRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult ResendApprovalRequest(ResendApprovalRequestOptions Options)
    {
        object[] results = this.Invoke("ResendApprovalRequest", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/ApproveRejectWorkflowItem", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult ApproveRejectWorkflowItem(ApproveRejectWorkflowItemOptions Options)
    {
        object[] results = this.Invoke("ApproveRejectWorkflowItem", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }
}
