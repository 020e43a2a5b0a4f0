using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsTrackChanges;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(CommonStorageOptions))]
[XmlInclude(typeof(CreateTrackChangesItemsOptions))]
[XmlInclude(typeof(GetTrackChangesItemOptions))]
[XmlInclude(typeof(UpdateTrackChangesItemsOptions))]
[XmlInclude(typeof(GetTrackChangesActivityOptions))]
[XmlInclude(typeof(GetTrackChangesActivityDriveItemsOptions))]
[XmlInclude(typeof(GetTrackChangesActivityUsersOptions))]
public class ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(CreateTrackChangesItemsOptions))]
public class CommonStorageOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesItemOptions : ESOptions
{
    public int TrackChangesItemId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateTrackChangesItemsOptions : CommonStorageOptions
{
    public string[] Items { get; set; }
    public TrackChangesItemAction[] Actions { get; set; }
    public TrackChangesNotificationType NotificationType { get; set; }
    public TrackChangesType TrackType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateTrackChangesItemsOptions : ESOptions
{
    public TrackChangesItemUpdateInfo[] Update { get; set; }
    public int[] Delete { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesActivityOptions : ESOptions
{
    public TrackChangesActivityFilterData FilterData { get; set; }
    public TrackChangesActivitySortingData SortData { get; set; }
    public int PageNumber { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesActivityDriveItemsOptions : ESOptions
{
    public string Query { get; set; }
    [XmlElement(IsNullable=true)]
    public int? DriveItemTrackId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesActivityUsersOptions : ESOptions
{
    public string Query { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(YesNoResult))]
[XmlInclude(typeof(GetTrackChangesItemsResult))]
[XmlInclude(typeof(GetTrackChangesItemResult))]
[XmlInclude(typeof(CreateTrackChangesItemsResult))]
[XmlInclude(typeof(GetTrackChangesActivityResult))]
[XmlInclude(typeof(GetTrackChangesActivityDriveItemsResult))]
[XmlInclude(typeof(GetTrackChangesActivityUsersResult))]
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
public class GetTrackChangesItemsResult : ESResult
{
    public TrackChangesItemInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesItemResult : ESResult
{
    public TrackChangesItemInfo Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateTrackChangesItemsResult : ESResult
{
    public TrackChangesItemInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesActivityResult : ESResult
{
    public TrackChangesActivityInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesActivityDriveItemsResult : ESResult
{
    public FoundDriveItemInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetTrackChangesActivityUsersResult : ESResult
{
    public FoundUserInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ESDriveInfo
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool IsShared { get; set; }
    public StorageAccess Access { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class DocumentTag
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int CategoryId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class TrackChangesItemInfo
{
    public string fileUrl { get; set; }
    public string fileName { get; set; }
    public DateTime lastModificationTime { get; set; }
    public DateTime creationTime { get; set; }
    public bool isDirectory { get; set; }
    public long fileSize { get; set; }
    public string CheckedOutBy { get; set; }
    [XmlElement(IsNullable=true)]
    public DateTime? CheckedOutAt { get; set; }
    public ViewSupportStatus ViewSupportStatus { get; set; }
    public bool IsEditOnlineSupported { get; set; }
    public DocumentTag[] Tags { get; set; }
    public int TrackChangesItemId { get; set; }
    public TrackChangesItemAction[] Actions { get; set; }
    public TrackChangesNotificationType NotificationType { get; set; }
    public TrackChangesType TrackType { get; set; }
    public string Location { get; set; }
    public ESDriveInfo DriveInfo { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class TrackChangesItemUpdateInfo
{
    public int TrackChangesItemId { get; set; }
    public TrackChangesItemAction[] Actions { get; set; }
    public TrackChangesNotificationType NotificationType { get; set; }
    public TrackChangesType TrackType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class TrackChangesActivityFilterData
{
    [XmlElement(IsNullable=true)]
    public int? DriveItemTrackId { get; set; }
    [XmlElement(IsNullable=true)]
    public int? DriveItemId { get; set; }
    [XmlElement(IsNullable=true)]
    public int? UserId { get; set; }
    [XmlElement(IsNullable=true)]
    public int? DriveId { get; set; }
    [XmlElement(IsNullable=true)]
    public TrackChangesItemAction? Action { get; set; }
    [XmlElement(IsNullable=true)]
    public DateTime? DateFrom { get; set; }
    [XmlElement(IsNullable=true)]
    public DateTime? DateTo { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class TrackChangesActivitySortingData
{
    public TrackChangesField Field { get; set; }
    public TrackChangesSortType SortType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class TrackChangesActivityInfo
{
    public TrackChangesItemAction Action { get; set; }
    public DateTime CreatedAt { get; set; }
    public string DriveName { get; set; }
    public string Location { get; set; }
    public string Name { get; set; }
    public string Username { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class FoundDriveItemInfo
{
    public int Id { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class FoundUserInfo
{
    public int Id { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum TrackChangesItemAction
{
    New = 1,
    Modified = 2,
    Deleted = 4,
    Unlocked = 8,
    ShareChanged = 16,
    ManageChanged = 32,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum TrackChangesNotificationType
{
    Instant,
    Daily,
    Weekly,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum TrackChangesType
{
    EverythingIsImportant,
    SomeoneElseChange,
    AnyChangeMyFile,
    SomeoneElseChangeMyFile,
    MyFileChange,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum TrackChangesField
{
    Created,
    Name,
    Drive,
    Location,
    Action,
    User,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum TrackChangesSortType
{
    Asc,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum StorageAccess
{
    NotApplicable,
    NoAccess,
    Reader,
    Contributor,
    Author,
    Owner,
    Viewer,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ViewSupportStatus
{
    Unknown,
    Supported,
    Unsupported,
}

#pragma warning restore CS1591
