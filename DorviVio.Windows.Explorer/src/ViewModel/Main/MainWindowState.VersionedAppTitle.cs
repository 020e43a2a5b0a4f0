using System.Windows;
using System.Windows.Controls;
using System.Timers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using GongSolutions.Wpf.DragDrop;
using PostSharp.Patterns.Model;
using GongSolutions.Wpf.DragDrop.Utilities;
using PostSharp.Patterns.Diagnostics;
using GalsaRio.Common.Extensions;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using System.Windows.Threading;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using System.ComponentModel.Design;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using Function = DorviVio.Windows.Explorer.ViewModel.Search.Search.Function;
using FolderItem = DorviVio.Windows.FileActivity.ViewModel.Main.FolderItem;
using DorviVio.Desktop.ApiClient.Responses;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Microsoft.Win32;
using System.Runtime.InteropServices.ComTypes;
using GalsaRio.Common.IConvert;
using DorviVio.Windows.Explorer.Helpers.UtilityHelper;
using DorviVio.Windows.Explorer.ViewModel.FilterControl;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess.FilesProgressControl;
using DorviVio.Windows.Explorer.ViewModel.TagsControl;
using NLog;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        /// <summary>
        /// Computed on every read, so the title always reflects the current
        /// Global.sVersionWithoutRevision rather than a value captured at startup. The string
        /// passed in is "DorviVio - v" followed by that version, and
        /// UtilityHelper.MentionDebugOrReleaseSuffix receives it whole, so any suffix it adds lands
        /// after the version. Being static, the title is shared by every MainWindowState instance.
        /// </summary>
        private static string sAppTitle => UtilityHelper.MentionDebugOrReleaseSuffix($"DorviVio - v{Global.sVersionWithoutRevision}");
    }
}
