using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsSearch;

#pragma warning disable CS1591

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
public delegate void SearchCompletedEventHandler(object sender, SearchCompletedEventArgs e);

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
public delegate void GetSearchFileInfoCompletedEventHandler(object sender, GetSearchFileInfoCompletedEventArgs e);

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

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum StoragePermissionType
{
    Read,
    Write,
    Delete,
    Owner,
    Viewer,
    Download,
    Edit,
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
