using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsMobile;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetFilesResult))]
[XmlInclude(typeof(GetFileInfoResult))]
[XmlInclude(typeof(GetFileHashResult))]
[XmlInclude(typeof(ValidateNameResult))]
[XmlInclude(typeof(GetPermissionsResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFilesResult : ESResult
{
    public EsStorage.ESFileInfo[] Result { get; set; }
    [XmlElement(IsNullable=true)]
    public int? LastEventId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFileInfoResult : ESResult
{
    public EsStorage.ESFileInfo Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFileHashResult : ESResult
{
    public FileHash Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ValidateNameResult : ESResult
{
    public bool Result { get; set; }
    public string ValidName { get; set; }
    public Config.StorageProperties StorageConfig { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetPermissionsResult : ESResult
{
    public string Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class FileHash
{
    public string[] PartialHash { get; set; }
    public string EntireHash { get; set; }
    public int PartSize { get; set; }
    public string CustomHash { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class StorageVersionInfo
{
    public string Version { get; set; }
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public long Size { get; set; }
    public string Owner { get; set; }
    public string FullPath { get; set; }
    public string Notes { get; set; }
}

#pragma warning restore CS1591
