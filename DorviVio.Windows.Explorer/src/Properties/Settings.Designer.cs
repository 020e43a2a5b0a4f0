namespace DorviVio.Windows.Explorer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.8.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://ww" +
            "w.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n " +
            " <string>.doc</string>\r\n  <string>.docx</string>\r\n  <string>.xls</string>\r\n  <stri" +
            "ng>.xlsx</string>\r\n  <string>.ppt</string>\r\n  <string>.pptx</string>\r\n  <string>" +
            ".vsd</string>\r\n  <string>.vsdx</string>\r\n  <string>.txt</string>\r\n  <string>.psd</" +
            "string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection FileTypesForCheckOut {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["FileTypesForCheckOut"]));
            }
            set {
                this["FileTypesForCheckOut"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100000")]
        public int FileCountLimit {
            get {
                return ((int)(this["FileCountLimit"]));
            }
            set {
                this["FileCountLimit"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5368709120")]
        public ulong MinFreeSpace {
            get {
                return ((ulong)(this["MinFreeSpace"]));
            }
            set {
                this["MinFreeSpace"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsProcessChangedFilesOnStart {
            get {
                return ((bool)(this["IsProcessChangedFilesOnStart"]));
            }
            set {
                this["IsProcessChangedFilesOnStart"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsProcessDeletedFilesOnStart {
            get {
                return ((bool)(this["IsProcessDeletedFilesOnStart"]));
            }
            set {
                this["IsProcessDeletedFilesOnStart"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public int LastXSecondsDeviation {
            get {
                return ((int)(this["LastXSecondsDeviation"]));
            }
            set {
                this["LastXSecondsDeviation"] = value;
            }
        }
    }
}
