using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Backups;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetBackupScheduleOptions))]
public class ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetBackupScheduleOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(YesNoResult))]
[XmlInclude(typeof(GetBackupScheduleResult))]
[XmlInclude(typeof(StartBackupResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class YesNoResult : ESResult
{
    public bool Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetBackupScheduleResult : ESResult
{
    public UserBackupSchedule Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class StartBackupResult : ESResult
{
    public int Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UserBackupSchedule
{
    public int Id { get; set; }
    public DateTime StartDate { get; set; }
    [XmlElement(IsNullable=true)]
    public DateTime? NextRun { get; set; }
    public string[] Folders { get; set; }
}

#pragma warning restore CS1591
