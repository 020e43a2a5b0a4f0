using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsStorage;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFilesOptions : CommonStorageOptions
{
    public bool IsRecursive { get; set; }
    public int Interval { get; set; }
    public bool SupportRenames { get; set; }
    public bool CalculateFolderSize { get; set; }
    public bool GetFileVersionsInfo { get; set; }
    public bool InspectSharedOut { get; set; }
    public bool InspectSharedDrives { get; set; }
    public bool InspectFileRequests { get; set; }
    [XmlElement(IsNullable=true)]
    public int? SinceEventId { get; set; }
    public bool ReturnLastEventId { get; set; }
    public bool ReturnAllEvents { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(YesNoResult))]
[XmlInclude(typeof(PromptResult))]
[XmlInclude(typeof(DeleteFileResult))]
[XmlInclude(typeof(CreateFolderResult))]
[XmlInclude(typeof(MoveFileResult))]
[XmlInclude(typeof(CopyFileResult))]
[XmlInclude(typeof(CopyMoveFilesToStorageResult))]
[XmlInclude(typeof(GetFileInfoResult))]
[XmlInclude(typeof(CheckInOutFileResult))]
[XmlInclude(typeof(CreateDocumentResult))]
[XmlInclude(typeof(SearchInStorageResult))]
[XmlInclude(typeof(AddFavoriteItemsResult))]
[XmlInclude(typeof(GetRecycleBinItemsResult))]
[XmlInclude(typeof(PartialYesNoResult))]
[XmlInclude(typeof(RemoveRecycleBinItemsResult))]
[XmlInclude(typeof(GetFolderSizeResult))]
[XmlInclude(typeof(GetDriveInfoResult))]
[XmlInclude(typeof(CreateSharedPathResult))]
[XmlInclude(typeof(TagDocumentsResult))]
[XmlInclude(typeof(GetDocumentsPolicyResult))]
[XmlInclude(typeof(GetPartialUploadListResult))]
[XmlInclude(typeof(GetThumbnailInfoResult))]
[XmlInclude(typeof(CopyMoveFilesResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
    [XmlElement(IsNullable=true)]
    public Guid? BackgroundOperationId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class YesNoResult : ESResult
{
    public bool Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(DeleteFileResult))]
public class PromptResult : ESResult
{
    public string PromptMessage { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class DeleteFileResult : PromptResult
{
    [XmlElement(IsNullable=true)]
    public int? EventId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateFolderResult : ESResult
{
    [XmlElement(IsNullable=true)]
    public int? EventId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class MoveFileResult : ESResult
{
    [XmlElement(IsNullable=true)]
    public int? EventId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CopyFileResult : ESResult
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CopyMoveFilesToStorageResult : ESResult
{
    public string Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFileInfoResult : ESResult
{
    public ESFileInfo Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CheckInOutFileResult : ESResult
{
    public bool Result { get; set; }
    public ESFileInfo FileInfo { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateDocumentResult : ESResult
{
    public bool Result { get; set; }
    public ESFileInfo FileInfo { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class SearchInStorageResult : ESResult
{
    public ESFileInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class AddFavoriteItemsResult : ESResult
{
    public ESFileInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetRecycleBinItemsResult : ESResult
{
    public RBFileInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class PartialYesNoResult : ESResult
{
    public bool Result { get; set; }
    public string[] SuccessItems { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class RemoveRecycleBinItemsResult : ESResult
{
    public bool Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFolderSizeResult : ESResult
{
    public Guid Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetDriveInfoResult : ESResult
{
    public DriveInfo Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateSharedPathResult : ESResult
{
    public Guid Result { get; set; }
    public string Link { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class TagDocumentsResult : ESResult
{
    public bool Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetDocumentsPolicyResult : ESResult
{
    public DrivePolicy Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetPartialUploadListResult : ESResult
{
    public PartialUploadFileInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetThumbnailInfoResult : ESResult
{
    public GetThumbnailInfoResultItem[] ThumbnailItems { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(RBFileInfo))]
public class ESFileInfo
{
    public string fileUrl { get; set; }
    public string fileName { get; set; }
    public DateTime lastModificationTime { get; set; }
    public DateTime creationTime { get; set; }
    public DateTime eventTime { get; set; }
    public bool isDirectory { get; set; }
    public string owner { get; set; }
    public string newFileUrl { get; set; }
    public TrackAction Action { get; set; }
    public int eventId { get; set; }
    public string oldFileUrl { get; set; }
    public bool isDeleted { get; set; }
    public long fileSize { get; set; }
    public bool IsShared { get; set; }
    public bool IsSharedAsDrive { get; set; }
    public int VersionsNumber { get; set; }
    public string CheckedOutBy { get; set; }
    public bool Locked { get; set; }
    public ViewSupportStatus ViewSupportStatus { get; set; }
    [XmlElement(IsNullable=true)]
    public UploadRequestStatus? FileRequestFolderStatus { get; set; }
    [XmlElement(IsNullable=true)]
    public int? FavoriteId { get; set; }
    [XmlElement(IsNullable=true)]
    public int? TrackChangesReferenceId { get; set; }
    [XmlElement(IsNullable=true)]
    public int? WorkflowReferenceId { get; set; }
    [XmlElement(IsNullable=true)]
    public int? WorkflowPermissionReferenceId { get; set; }
    public bool IsEditOnlineSupported { get; set; }
    public DocumentTag[] Tags { get; set; }
    public string ModifiedBy { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class RBFileInfo : ESFileInfo
{
    public string Suffix { get; set; }
    public DateTime DeleteTime { get; set; }
    public string OwnerFullName { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum TrackAction
{
    None,
    Rename,
    Delete,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum UploadRequestStatus
{
    Active,
    Pending,
    Purging,
    purging,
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
public enum ThumbnailStatusEnum
{
    None,
    Available,
    Generating,
    Ready,
    InProcessing,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum OtpFormatType
{
    Numeric,
    String,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum PolicyNotificationState
{
    DoNotSend,
    Enabled,
    SendAll,
    SendCompletedOnly,
    SendOneTime,
    AlwaysSend,
    Hide,
    Default_Off,
    Default_On,
    Default_Custom,
    None,
    Closed,
    Suppress,
    ForceEnableNotification,
    ForceDisableNotification,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum DriveFlags
{
    Default,
    Running,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CopyMoveFilesResult : ESResult
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ViewSupportStatus
{
    None,
    Full,
    Limited,
    FullySupported,
    PartlySupported,
    NotSupported,
    Supported,
    Unknown,
    Yes,
}

#pragma warning restore CS1591
