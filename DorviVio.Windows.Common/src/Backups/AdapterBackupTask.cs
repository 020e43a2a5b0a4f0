using GalsaRio.Common.Helpers;
using System;
using System.Timers;

namespace DorviVio.Windows.Common.Backups
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    public class UserPathBackupError
    {
        private System.DateTime errorTimeField;
        private string backupFolderField;
        private bool isCustomFolderField;
        private string nameField;
        private string relativePathField;
        private bool isFolderField;
        private string errorMessageField;

        public System.DateTime ErrorTime
        {
            get
            {
                return this.errorTimeField;
            }
            set
            {
                this.errorTimeField = value;
            }
        }

        public string BackupFolder
        {
            get
            {
                return this.backupFolderField;
            }
            set
            {
                this.backupFolderField = value;
            }
        }

        public bool IsCustomFolder
        {
            get
            {
                return this.isCustomFolderField;
            }
            set
            {
                this.isCustomFolderField = value;
            }
        }

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string RelativePath
        {
            get
            {
                return this.relativePathField;
            }
            set
            {
                this.relativePathField = value;
            }
        }

        public bool IsFolder
        {
            get
            {
                return this.isFolderField;
            }
            set
            {
                this.isFolderField = value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this.errorMessageField;
            }
            set
            {
                this.errorMessageField = value;
            }
        }

        public UserPathBackupError()
        {
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    public class LogBackupErrorsOptions : ESOptions
    {
        private int idField;
        private UserPathBackupError[] errorsField;

        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public UserPathBackupError[] Errors
        {
            get
            {
                return this.errorsField;
            }
            set
            {
                this.errorsField = value;
            }
        }

        public LogBackupErrorsOptions()
        {
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    public class FinishBackupOptions : ESOptions
    {
        private int idField;

        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public FinishBackupOptions()
        {
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    public class UpdateBackupOptions : ESOptions
    {
        private int idField;

        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public UpdateBackupOptions()
        {
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://tempuri.org/")]
    public class StartBackupOptions : ESOptions
    {
        private int backupScheduleIdField;

        public int BackupScheduleId
        {
            get
            {
                return this.backupScheduleIdField;
            }
            set
            {
                this.backupScheduleIdField = value;
            }
        }

        public StartBackupOptions()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetBackupScheduleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetBackupScheduleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DorviVio.Windows.Common.Backups.GetBackupScheduleResult Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DorviVio.Windows.Common.Backups.GetBackupScheduleResult)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class StartBackupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal StartBackupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DorviVio.Windows.Common.Backups.StartBackupResult Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DorviVio.Windows.Common.Backups.StartBackupResult)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class UpdateBackupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal UpdateBackupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DorviVio.Windows.Common.Backups.YesNoResult Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DorviVio.Windows.Common.Backups.YesNoResult)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class FinishBackupCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal FinishBackupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DorviVio.Windows.Common.Backups.YesNoResult Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DorviVio.Windows.Common.Backups.YesNoResult)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class LogBackupErrorsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal LogBackupErrorsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DorviVio.Windows.Common.Backups.YesNoResult Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DorviVio.Windows.Common.Backups.YesNoResult)(this.results[0]));
            }
        }
    }
}
