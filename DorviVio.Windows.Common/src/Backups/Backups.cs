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

namespace DorviVio.Windows.Common.Backups;

[GeneratedCode("System.Web.Services", "4.8.9032.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[WebServiceBinding(Name="BackupsSoap", Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ESResult))]
[XmlInclude(typeof(ESOptions))]
public partial class Backups : SoapHttpClientProtocol
{
    private SoapClientAuthData AuthData { get; set; }

    public Backups(SoapClientAuthData authData) : this()
    {
        AuthData = authData;
    }

    public Backups()
    {
        this.Url = Settings.Default.DorviVio_Windows_Common_Backups_Backups;
    }

    protected override WebRequest GetWebRequest(Uri uri)
    {
        var request = (HttpWebRequest) base.GetWebRequest(uri);
        request.UserAgent = Constants.UserAgent;
        AuthData?.AddToWebRequest(request);
        return request;
    }

    [SoapDocumentMethod("http://tempuri.org/GetBackupSchedule", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public GetBackupScheduleResult GetBackupSchedule(GetBackupScheduleOptions Options)
    {
        object[] results = this.Invoke("GetBackupSchedule", new object[] {Options});
        return ((GetBackupScheduleResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/StartBackup", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public StartBackupResult StartBackup(StartBackupOptions Options)
    {
        object[] results = this.Invoke("StartBackup", new object[] {Options});
        return ((StartBackupResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/UpdateBackup", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult UpdateBackup(UpdateBackupOptions Options)
    {
        object[] results = this.Invoke("UpdateBackup", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/FinishBackup", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult FinishBackup(FinishBackupOptions Options)
    {
        object[] results = this.Invoke("FinishBackup", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }

    [SoapDocumentMethod("http://tempuri.org/LogBackupErrors", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public YesNoResult LogBackupErrors(LogBackupErrorsOptions Options)
    {
        object[] results = this.Invoke("LogBackupErrors", new object[] {Options});
        return ((YesNoResult)(results[0]));
    }
}
