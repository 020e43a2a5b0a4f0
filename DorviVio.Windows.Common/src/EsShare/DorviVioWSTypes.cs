using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsShare;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetAccountStatusResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetAccountStatusResult : ESResult
{
    public UserAccountStatusInfo Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UserAccountStatusInfo
{
    public UserAccountStatus Status { get; set; }
    public bool IsNoPasswordExpiration { get; set; }
    public int PasswordExpiration { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class FileProperty
{
    public string share_id { get; set; }
    public int ShareId { get; set; }
    public string file_name { get; set; }
    public long file_size { get; set; }
    public DateTime file_modified { get; set; }
    public string link { get; set; }
    public string isFolder { get; set; }
    public string isExternal { get; set; }
    public int folderId { get; set; }
    public string owner { get; set; }
    public string ownerEmail { get; set; }
    public int owner_id { get; set; }
    public string ownerFullName { get; set; }
    public int recipientId { get; set; }
    public string recipientNumber { get; set; }
    public string mobileNumber { get; set; }
    public DateTime shared_at { get; set; }
    public DateTime expire_at { get; set; }
    public bool noExpiry { get; set; }
    public Guid shareGroup { get; set; }
    public string groupName { get; set; }
    public int groupMembers { get; set; }
    public ShareMode mode { get; set; }
    public bool notifications { get; set; }
    public ViewSupportStatus viewSupportStatus { get; set; }
    public int numberOfDownload { get; set; }
    public int remainingDownloads { get; set; }
    public ESDriveInfo DriveInfo { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ExternalRecipient
{
    public int RecipientId { get; set; }
    public ShareRecipientType RecipientType { get; set; }
    public string Email { get; set; }
    public string Fullname { get; set; }
    public string Mobile { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareFileInfo
{
    public string DocumentUrl { get; set; }
    public long FileSize { get; set; }
    public DateTime LastModifiedDateTime { get; set; }
    public long LastModifiedUnixTime { get; set; }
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
public class UploadRequest
{
    public int RequestId { get; set; }
    public Guid guid { get; set; }
    public string Session { get; set; }
    public string Path { get; set; }
    public string RecipientName { get; set; }
    public string RecipientEmail { get; set; }
    public string RecipientMobile { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime ExpireAt { get; set; }
    public bool NoExpiry { get; set; }
    public string FileExtensions { get; set; }
    public long FileSize { get; set; }
    public int NumberOfUpload { get; set; }
    public int TotalFiles { get; set; }
    public UploadRequestStatus Status { get; set; }
    public NotificationState NotificationState { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UserData
{
    public string Username { get; set; }
    public string Fullname { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class EmailNotify
{
    public string Message { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum UserAccountStatus
{
    Normal,
    InvalidPassword,
    Disabled,
    Locked,
    MustChangePassword,
    PasswordExpired,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ShareMode
{
    ShareAsFile,
    ShareAsDrive,
    ViewOnly,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ViewSupportStatus
{
    NotSupported,
    ViewAsIs,
    ConvertAndView,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum NotificationState
{
    DoNotSend,
    SMS,
    FileCamera,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum UploadRequestStatus
{
    NEW,
    OLD,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ShareRecipientType
{
    Public,
    Specific,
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
    OwnWrite,
    ViewOnly,
}

#pragma warning restore CS1591
