using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsAD2;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(LoginOptions))]
public class ESOptions
{
    public string Token { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class LoginOptions : ESOptions
{
    public string DeviceID { get; set; }
    public string DeviceType { get; set; }
    public string AppVersion { get; set; }
    public string DeviceName { get; set; }
    public string DeviceSystem { get; set; }
    public string Key { get; set; }
    public HTTPResponseType HTTPResponseType { get; set; }
    public bool LogoutFromAllDevices { get; set; }
    public bool SupportViewerPermissions { get; set; }
    public bool SupportBackgroundMove { get; set; }
    public bool SupportExternalGroups { get; set; }
    public bool SupportDownloadPermissions { get; set; }
    public bool SupportDeleteSharedLinksPrompt { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(LoginStorageResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class LoginStorageResult : ESResult
{
    public string Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum HTTPResponseType
{
    XML,
}

#pragma warning restore CS1591
