/*
 * Declares the data-bearing properties of the storage item view model. The PostSharp
 * NotifyPropertyChanged aspect on the class adds change notification to them, so views bound to an
 * item refresh when a setter assigns a new value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Desktop.DataProvider;
using DorviVio.Windows.Common.Enums;
using DorviVio.Windows.FileActivity.Model;
using DorviVio.Windows.LocalStore;
using PostSharp.Extensibility;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    [NotifyPropertyChanged]
    public partial class StorageItem
    {
        public TaskFactory TaskFactory { get; set; }
        public FolderItem Parent { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public IconInfo Icon { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 文件Url
        /// </summary>
        public string FileUrl { get; set; }
        /// <summary>
        /// 谁检出的
        /// </summary>
        public string CheckOutBy { get; set; }


        /// <summary>
        /// 谁修改的
        /// </summary>
        public string ModifiedBy { get; set; }

        public string FileType { get; set; }

        /// <summary>
        /// These four properties are get-only with no initializer, so only a constructor of this
        /// class can assign them, and they stay fixed for the item's lifetime.
        /// </summary>
        public string Extension { get; }
        public string StringFRPurging { get; }
        public string StringWorkflowAction { get; }
        public string StringWatchAction { get; }
        public IconInfo OverlayIcon { get; set; }
        public IconInfo NotSyncOverlayIcon { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Every instance uses the same separator, and with no setter it cannot be changed per
        /// item.
        /// </summary>
        public string PathSeparator { get; } = "/";

        /// <summary>
        /// Only members of StorageItem can replace the image, while outside code can read it and
        /// bind to it.
        /// </summary>
        public StoragePreviewImage PreviewImage { get; private set; }

        public string XmlFilePath { get; set; } = null;
    }
}
