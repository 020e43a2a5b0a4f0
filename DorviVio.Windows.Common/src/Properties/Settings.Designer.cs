namespace DorviVio.Windows.Common.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.8.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/updates.asmx")]
        public string DorviVio_Windows_Common_EsUpdates_Updates {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsUpdates_Updates"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/dorviviomobile.asmx")]
        public string DorviVio_Windows_Common_EsMobile_DorviVioMobile {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsMobile_DorviVioMobile"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/dorviviows.asmx")]
        public string DorviVio_Windows_Common_EsShare_DorviVioWS {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsShare_DorviVioWS"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://192.168.13.105/ws5.2/dorvivioad.asmx")]
        public string DorviVio_Windows_Common_EsAD_DorviVioAD {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsAD_DorviVioAD"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/storage.asmx")]
        public string DorviVio_Windows_Common_EsStorage_Storage {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsStorage_Storage"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/ad.asmx")]
        public string DorviVio_Windows_Common_EsAD2_AD {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsAD2_AD"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/Search.asmx")]
        public string DorviVio_Windows_Common_EsSearch_SearchWS {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsSearch_SearchWS"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/History.asmx")]
        public string DorviVio_Windows_Common_EsHistory_History {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsHistory_History"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/share.asmx")]
        public string DorviVio_Windows_Common_EsShare2_Share {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsShare2_Share"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/TrackChanges.asmx")]
        public string DorviVio_Windows_Common_EsTrackChanges_TrackChanges {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsTrackChanges_TrackChanges"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/Workflows.asmx")]
        public string DorviVio_Windows_Common_EsWorkflows_Workflows {
            get {
                return ((string)(this["DorviVio_Windows_Common_EsWorkflows_Workflows"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://files.example/esws/Backups.asmx")]
        public string DorviVio_Windows_Common_Backups_Backups {
            get {
                return ((string)(this["DorviVio_Windows_Common_Backups_Backups"]));
            }
        }
    }
}
