using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using DorviVio.Windows.Common.MVVM;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.FileActivity.Common.Enums;
using DorviVio.Windows.FileActivity.Common.Models;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore.Database;


using PostSharp.Patterns.Model;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    [NotifyPropertyChanged]
    public partial class FileActivityItem
    {
        /// <summary>
        /// Describes the course of action for the file. Example View, View with, Save as etc. etc.
        /// </summary>
        public string ActionName { get; set; } = StringResources.AppActionOpen;

        /// <summary>
        /// Describes extended information about actions, example shared by someone at nnnn etc.
        /// </summary>
        public string? ActionDescription { get; set; } = string.Empty;

        /// <summary>
        /// Describes the status message of the action
        /// Example "Downloading file1.png", ""Download failed connection occurred". 
        /// </summary>

        public string StatusMessage { get; set; } = string.Empty;

        public string StatusDescription { get; set; } = string.Empty;

        public string? LocalPath { get; set; }

        /// <summary>
        /// The type is written with its namespace because inside this class the bare name
        /// Parameters resolves to this property.
        /// </summary>
        public Parameters.FileActivityItemParameters Parameters { get; set; }

        /// <summary>
        /// The class-level change-notification aspect skips this property, so assigning a new
        /// StatusData raises no change event. Anything bound to it will not refresh from that
        /// assignment alone.
        /// </summary>
        [IgnoreAutoChangeNotification] public FileActivityStatusData? StatusData { get; set; }

        public CustomActionItem? CustomAction { get; set; }

        /// <summary>
        /// Getter-only and read-only, so callers cannot add or remove child entries through this
        /// property.
        /// </summary>
        public ReadOnlyCollection<FileActivityItem>? ChildItems { get; }

        /// <summary>
        /// The private setter means only this class can change the icon, while the aspect still
        /// reports each change.
        /// </summary>
        public IconInfo? ActionIcon { get; private set; }

        public string? WarningMessage { get; set; }      

        public string? ErrorMessage { get; set; }

        public Exception? Error { get; set; }

        private string? description;
        private string? displayName;
        private long? id;
        private StorageItem? storageItem;
        private FileActivityFailureKind failureKind;
        private IIsOnlineProvider? isOnlineProvider;

        private bool isLocked;
        private List<FileActivityItem>? childItems;


        private DateTime? completedAt = null;

        private IconInfo? actionIcon;

        private Exception? error;
        private Parameters.FileActivityItemParameters? itemParameters;
    }
}
