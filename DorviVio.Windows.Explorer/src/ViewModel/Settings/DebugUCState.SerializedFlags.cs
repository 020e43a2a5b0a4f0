/*
 * Adds debug settings fields to a property-change-notifying partial class; the TLS mode field
 * carries exclusion aspects, while the boolean flags carry DataMember.
 */
using DorviVio.Windows.Common.Provision;
using GalsaRio.Log;
using PostSharp.Aspects;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using GalsaRio.PostSharp.Aspects;
using System.Runtime.Serialization;

namespace DorviVio.Windows.Explorer.ViewModel.Settings {
    [NotifyPropertyChanged]
    public partial class DebugUCState {









        /// <summary>
        /// Has no DataMember, unlike the flags below.
        /// </summary>
        [ExcludeOnCloneAspect]
        [ExcludeOnSerializeAspect]
        public TLSProtocolForClientAppsType TlsModeSpm;


        /// <summary>
        /// With DataContractSerializer, flags absent from saved data stay false.
        /// </summary>
        [DataMember]
        public bool FailedOpenPreviewInExplorer;      // 当无法打开预览时，直接用系统资源管理器打开。
        [DataMember]
        public bool PreviewUsePdfJs;        // 在定制浏览器中使用PDF.js框架内置PDFJS渲染引擎打开。


        [DataMember]
        public bool DebugView;  // 是否总是启动控制台窗口
    }
}
