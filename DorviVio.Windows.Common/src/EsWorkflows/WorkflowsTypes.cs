using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsWorkflows;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(CommonStorageOptions))]
[XmlInclude(typeof(GetApproverListOptions))]
[XmlInclude(typeof(CreateWorkflowOptions))]
[XmlInclude(typeof(GetDocumentsShareWorkflowOptions))]
[XmlInclude(typeof(GetWorkflowByIdOptions))]
[XmlInclude(typeof(UpdateWorkflowsOptions))]
[XmlInclude(typeof(ResendApprovalRequestOptions))]
[XmlInclude(typeof(ApproveRejectWorkflowItemOptions))]
public class ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetApproverListOptions))]
[XmlInclude(typeof(CreateWorkflowOptions))]
[XmlInclude(typeof(GetDocumentsShareWorkflowOptions))]
public class CommonStorageOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetApproverListOptions : CommonStorageOptions
{
    public string[] Items { get; set; }
    public string Path { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateWorkflowOptions : CommonStorageOptions
{
    public string[] Items { get; set; }
    public string Path { get; set; }
    public int[] Approvers { get; set; }
    public WorkflowCompletionType CompletionType { get; set; }
    public WorkflowType Type { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetDocumentsShareWorkflowOptions : CommonStorageOptions
{
    public string[] Items { get; set; }
    public string Path { get; set; }
    public WorkflowType Type { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetWorkflowByIdOptions : ESOptions
{
    public int WorkflowId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateWorkflowsOptions : ESOptions
{
    public WorkflowUpdateInfo[] Update { get; set; }
    public int[] Delete { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ResendApprovalRequestOptions : ESOptions
{
    public int[] ShareIds { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ApproveRejectWorkflowItemOptions : ESOptions
{
    public int WorkflowItemId { get; set; }
    public UpdateWorkflowItemAction Action { get; set; }
    public string Comments { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(YesNoResult))]
[XmlInclude(typeof(GetApproverListResult))]
[XmlInclude(typeof(GetWorkflowListResult))]
[XmlInclude(typeof(GetWorkflowByIdResult))]
[XmlInclude(typeof(GetDocumentsShareWorkflowResult))]
[XmlInclude(typeof(GetShareApprovalItemsResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class YesNoResult : ESResult
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetApproverListResult : ESResult
{
    public EsShare2.WorkflowApproverInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetWorkflowListResult : ESResult
{
    public WorkflowItemInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetWorkflowByIdResult : ESResult
{
    public WorkflowItemInfo Result { get; set; }
    public EsShare2.WorkflowApproverInfo[] Approvers { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetDocumentsShareWorkflowResult : ESResult
{
    public MergedWorkflowInfo Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetShareApprovalItemsResult : ESResult
{
    public ShareApprovalItem[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class MergedWorkflowInfo
{
    public WorkflowCompletionType CompletionType { get; set; }
    public EsShare2.WorkflowApproverInfo[] Approvers { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class WorkflowItemInfo
{
    public int WorkflowId { get; set; }
    public string fileUrl { get; set; }
    public bool isDirectory { get; set; }
    public int[] Approvers { get; set; }
    public WorkflowCompletionType CompletionType { get; set; }
    public WorkflowType Type { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class WorkflowUpdateInfo
{
    public int WorkflowId { get; set; }
    public int[] Approvers { get; set; }
    public WorkflowCompletionType CompletionType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareApprovalItem
{
    public int Id { get; set; }
    public string Username { get; set; }
    public string[] Recipients { get; set; }
    public DateTime CreatedAt { get; set; }
    [XmlElement(IsNullable=true)]
    public DateTime? ExpiryAt { get; set; }
    public WorkflowType Type { get; set; }
    public ESDriveInfo DriveInfo { get; set; }
    public WorkflowApprovalDriveItem[] Items { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum WorkflowType
{
    Approval,
    Permission,
    ManageFolder,
    ShareManageFolder,
    Wdss1,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum WorkflowCompletionType
{
    All,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum UpdateWorkflowItemAction
{
    Approve,
    Reject,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class WorkflowApprovalDriveItem
{
    public string Name { get; set; }
    public bool IsFolder { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ESDriveInfo
{
    public string Name { get; set; }
}

#pragma warning restore CS1591
