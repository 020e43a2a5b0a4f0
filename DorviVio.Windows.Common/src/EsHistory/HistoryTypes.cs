using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsHistory;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetHistoryOptions))]
[XmlInclude(typeof(ClearHistoryOptions))]
public class ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetHistoryOptions : ESOptions
{
    public bool UseLimit { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ClearHistoryOptions : ESOptions
{
    public bool ClearAll { get; set; }
    public int[] HistoryItemIds { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetHistoryResult))]
[XmlInclude(typeof(YesNoResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetHistoryResult : ESResult
{
    public HistoryFileInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class YesNoResult : ESResult
{
    public bool Result { get; set; }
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
public class HistoryFileInfo
{
    public string fileUrl { get; set; }
    public string fileName { get; set; }
    public DateTime lastModificationTime { get; set; }
    public DateTime creationTime { get; set; }
    public bool isDirectory { get; set; }
    public TrackAction Action { get; set; }
    public int CacheTTL { get; set; }
    public long fileSize { get; set; }
    public ViewSupportStatus ViewSupportStatus { get; set; }
    public bool IsEditOnlineSupported { get; set; }
    public DocumentTag[] Tags { get; set; }
    public int HistoryItemId { get; set; }
    public DateTime LastAccessedAt { get; set; }
    public string Location { get; set; }
    public ESDriveInfo DriveInfo { get; set; }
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
public enum TrackAction
{
    None,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ViewSupportStatus
{
    Unknown,
    Supported,
    Unsupported,
}

#pragma warning restore CS1591
