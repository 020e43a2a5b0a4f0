using DorviVio.Windows.Common.Provision;
using GalsaRio.Log;
using PostSharp.Aspects;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;

namespace DorviVio.Windows.Explorer.ViewModel.Settings {
    [NotifyPropertyChanged]
    public partial class DebugUCState {
        [ExcludeOnCloneAspect]
        private static string sStringNoHomeFolder => String.Empty;

        [DataMember]
        public string HomeFolderPath { get; set; }

        [ExcludeOnSerializeAspect]
        public string StartedAtString { get => lastStartedAt.ToString(); }

        public List<string> SupportedBrowsers {
            get {
                // A new list is built on each read; the empty entry stands for no browser choice.
                List<string> s1 = ["", "Edge", "Chrome"];
                return s1;
            }
        }

        [DataMember]
        public LoggerLevel LogLevel { get; set; } = LoggerLevel.LogDebug;

        [DataMember]
        public string LogLevelString {
            get {
                LoggerLevel ll1;
                string itemString;

                ll1 = LogLevel;
                // The checks run from highest to lowest, so each level falls into the first band
                // it reaches; anything below LogDebug reads as the trace label.
                if(ll1 >= LoggerLevel.LogFatal) {
                    itemString = "致命错误级别";
                }
                else if(ll1 >= LoggerLevel.LogError) {
                    itemString = "错误级别";
                }
                else if(ll1 >= LoggerLevel.LogWarn) {
                    itemString = "预警级别";
                }
                else if(ll1 >= LoggerLevel.LogInfo) {
                    itemString = "信息级别";
                }
                else if(ll1 >= LoggerLevel.LogDebug) {
                    itemString = "调试级别";
                }
                else {
                    itemString = "追踪级别";
                }
                return itemString;
            }
            // Setting a name outside these six labels throws, so the list a picker offers must
            // match exactly. Because the getter maps by range, any level at or above LogFatal
            // reads back as the fatal label.
            set => LogLevel = value switch {
                "致命错误级别" => LoggerLevel.LogFatal,
                "错误级别" => LoggerLevel.LogError,
                "预警级别" => LoggerLevel.LogWarn,
                "信息级别" => LoggerLevel.LogInfo,
                "调试级别" => LoggerLevel.LogDebug,
                "追踪级别" => LoggerLevel.LogTrace,
                _ => throw new Exception(),
            };
        }

        [DataMember]
        public TLSProtocolForClientAppsType TlsModeConfigured { get; set; }


        [DataMember]
        public string TlsModeString {
            get => TlsModeConfigured.ToString();
            // Whatever text is assigned, the configured mode is reset to SystemDefault; the string
            // is never parsed.
            set => TlsModeConfigured = TLSProtocolForClientAppsType.SystemDefault;
        }

        [ExcludeOnCloneAspect]
        [ExcludeOnSerializeAspect]
        public TLSProtocolForClientAppsType TlsModeSpm;

        // 不做导出
        [ExcludeOnCloneAspect]
        [ExcludeOnSerializeAspect]
        public string TlsModeSpmString {
            get => TlsModeSpm.ToString();
            // As with the configured mode, any assignment resets the provisioned mode to
            // SystemDefault.
            set => TlsModeSpm = TLSProtocolForClientAppsType.SystemDefault;
        }

        [DataMember]
        public bool FailedOpenPreviewInExplorer;      // 当无法打开预览时，直接用系统资源管理器打开。
        [DataMember]
        public bool PreviewUsePdfJs;        // 在定制浏览器中使用PDF.js框架内置PDFJS渲染引擎打开。

        [DataMember]
        public string PreviewBrowserName { get; set; }

        [DataMember]
        public bool DebugView;  // 是否总是启动控制台窗口
        [ExcludeOnCloneAspect]
        [ExcludeOnSerializeAspect]
        private DateTime lastStartedAt;
    }
}
