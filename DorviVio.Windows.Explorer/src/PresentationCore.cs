/*
 * Declares shared definitions for the explorer UI: three timer-name string constants, enums for
 * command modes, sorting, view modes, settings pages and share categories, and interfaces for view
 * models, window controllers and file-open tasks to implement. None of these types holds logic or
 * state, so the only behaviour is what each contract asks of its implementers. The interfaces
 * connect through inheritance, as IWaitableFilesViewModel extends IWaitableViewModel, and through
 * the types they expose. No enum gives its members explicit values, so each member's value is its
 * position in the declaration, counting from zero, and inserting or reordering members shifts the
 * values of those after it.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
namespace DorviVio.Windows.Explorer
{
    /// <summary>
    /// C# const values are copied into any referencing assembly when that assembly is built, so a
    /// change to one of these three names reaches other assemblies only after they are rebuilt.
    /// </summary>
    public static class Constants
    {
        public const string WATCHDOG_TIMER_NAME = "WatchDogTimer";

        public const string COMMON_SERVICE_TIMER_NAME = "CommonServiceTimer";

        public const string FILE_ACTIVITY_STORE_SERVICE_TIMER_NAME = "FileActivityStoreServiceTimer";
    }
}
namespace DorviVio.Windows.Explorer.Commands
{
    using DorviVio.Windows.Explorer.ViewModel.Main;
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Default is 0, so a field of this type that is never set reads as Default; AlwaysSelectAll is
    /// 1.
    /// </summary>
    public enum SelectAllCommandMode
    {
        
        Default,
        
        AlwaysSelectAll,
    }
}
namespace DorviVio.Windows.Explorer.Commands.Main
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// SyncNow is 0 and so the default, with FullSync1Level at 1 and FullSyncRecursive at 2.
    /// </summary>
    public enum SyncNowCommandMode
    {
        
        SyncNow,
        
        FullSync1Level,
        
        FullSyncRecursive,
    }
}
namespace DorviVio.Windows.Explorer.Converters.SharedFiles
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// The six members run from 0 to 5, with GroupNameColumnDataTemplate as the default.
    /// </summary>
    public enum OptionType
    {
        
        GroupNameColumnDataTemplate,
        
        UserNameColumnDataTemplate,
        
        UserGroupNameColumnDataTemplate,
        
        EmailGroupColumnDataTemplate,
        
        EmailUserColumnDataTemplate,
        
        NameColumnDataTemplate,
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using DorviVio.Windows.Explorer.ViewModel.Main;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using System;
    using System.Windows;
    using System.Windows.Input;
    
    /// <summary>
    /// Each implementer supplies both the cancel action and its guard. The parameter is an untyped
    /// object, so the interface sets no rule on its type or on null.
    /// </summary>
    public interface ICancelableEditViewModel
    {
        void EditCancelCommand(
                    object parameter);
        
        bool IsCanEditCancel();
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using DorviVio.Windows.Explorer.ViewModel.Main;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using System;
    using System.Windows;
    using System.Windows.Input;
    
    /// <summary>
    /// Offers only a guard, with no cancel method alongside it, unlike ICancelableEditViewModel.
    /// </summary>
    public interface ICancelableViewModel
    {
        bool IsCanCancel();
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using DorviVio.Windows.Explorer.ViewModel.Main;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using System;
    
    /// <summary>
    /// CloseTrigger has a setter, so code holding only this interface can change it as well as read
    /// it.
    /// </summary>
    public interface ICloseableViewModel
    {
        bool CloseTrigger
        {
            get;
            set;
        }
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    public interface IFolderColumnComparer
    {
        bool IsFolder
        {
            get;
        }
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using DorviVio.Windows.Explorer.Commands;
    using DorviVio.Windows.Explorer.Commands.SharedFiles;
    using DorviVio.Windows.Explorer.ViewModel.Main;
    using System.Windows.Input;

    /// <summary>
    /// Mixes ICommand properties with EditShareCommand, a concrete type, so implementers must
    /// return that class for it. Every property is read-only, and OpenFileByUrl, the only method,
    /// takes the file's URL with its size as a long.
    /// </summary>
    public interface IMainWindowState
    {
        ICommand DownloadFilesCommand
        {
            get;
        }

        ICommand OpenFileLocationCommand
        {
            get;
        }

        EditShareCommand EditShareCommand
        {
            get;
        }

        ICommand DeleteFavouriteItemsCommand 
        {
            get;
        }

        ICommand ShowFileWatchCommand
        {
            get;
        }

        void OpenFileByUrl(string fileUrl, long fileSize);

        bool IsPreviewSupported
        {
            get;
        }

        bool IsCanView
        {
            get;
        }

        bool IsCanDownloadSharedFiles
        {
            get;
        }

        bool IsCanEditShare
        {
            get;
        }

        bool IsAllowDownload
        {
            get;
        }

        bool IsSupportShareApproveWorkflow
        {
            get;
        }

        StatusInfo StatusInfo
        {
            get;
        }
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using System;

    /// <summary>
    /// ProxyPasswordChanged is a parameterless Action, so a handler learns only that a change
    /// happened and must call GetProxyPassword to read the new value.
    /// </summary>
    public interface IProxyPasswordSupplier
    {
        event Action ProxyPasswordChanged;

        string GetProxyPassword();

        void SetProxyPassword(string value);
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using DorviVio.Windows.Explorer.ViewModel.Main;


    /// <summary>
    /// SortMode is get-only and typed as SortModeBase, so callers see the base type and not any one
    /// sort-mode enum.
    /// </summary>
    public interface ISortableViewModel
    {
        SortModeBase SortMode
        {
            get;
        }
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    /// <summary>
    /// Extends IWaitableViewModel, so implementers must also provide View and IsLoadingFiles.
    /// FilesList has a setter, so the whole collection can be swapped out, and anyone subscribed to
    /// the old instance's change events gets none from the new one.
    /// </summary>
    public interface IWaitableFilesViewModel : IWaitableViewModel
    {
        ObservableCollection<StorageItem> FilesList
        {
            get;
            set;
        }

        void RemoveHistoryItems(string relativePath);

        void RefreshCurrentFolder();

        void AddRestoredItemToFoldersTree(RecycleBinItem recycleBinItem);

        ICommand OpenFileLocationCommand
        {
            get;
        }
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    /// <summary>
    /// IsLoadingFiles is writable, so code other than the implementer can set the loading state
    /// through this interface.
    /// </summary>
    public interface IWaitableViewModel
    {
        IView View
        {
            get;
        }

        bool IsLoadingFiles
        {
            get;
            set;
        }
    }
}
namespace DorviVio.Windows.Explorer.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public interface IWindowController
    {
        /// <summary>
        /// Window is get-only while CreateWindow returns a Window; the interface does not say
        /// whether these are the same instance.
        /// </summary>
        Window Window 
        {
            get;
        }

        Window CreateWindow();

        void ShowWindow();

        /// <summary>
        /// Under C# overload resolution a call to ShowWindow() with no argument binds to the
        /// parameterless overload, so this one is reached only with an explicit bool, and its
        /// default of false does not apply in ordinary calls.
        /// </summary>
        void ShowWindow(bool isModal = false);

        MessageBoxResult ShowDialog();
    }
}
namespace DorviVio.Windows.Explorer.Interfaces.Tasks.FileOpen
{
    using DorviVio.Windows.LocalStore;

    using System;

    public interface IFileOpenTask
    {
        OpenedFile OpenedFileInfo { get; }

        /// <summary>
        /// The event passes the task itself, so one handler can serve several tasks and tell them
        /// apart by the argument.
        /// </summary>
        event Action<IFileOpenTask> Completed;

        void Run();

        /// <summary>
        /// localPath defaults to null, so a caller may finish the task without giving a path.
        /// </summary>
        void FinishTask(string localPath = null);

        void Cancel();

        bool CheckApplicationInstalled();
    }
}
namespace DorviVio.Windows.Explorer.Messages
{
    using DorviVio.Windows.FileActivity;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The six states run from 0 to 5, with Added as the default.
    /// </summary>
    public enum FileActivityTaskChange
    {
        
        Added,

        Started,

        UpdateProgress,

        Crashed,

        Finished,

        Removed,
    }
}
namespace DorviVio.Windows.Explorer.Tasks.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Unknown is 0, so a value of this type that is never set reads as Unknown.
    /// </summary>
    public enum DocumentNameRegexType
    {

        Unknown,

        DocumentTitle,

        DocumentFilename,

        DocumentFullpath,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    using DorviVio.Desktop.ApiClient.OpenApi.Model;
    using DorviVio.Windows.Explorer.ViewModel.SharedFiles;

    /// <summary>
    /// Create is 0 and so the default; Edit is 1 and RevokeFR is 2.
    /// </summary>
    public enum CreateShareWindowMode
    {
        Create,
        Edit,
        RevokeFR
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.FileVersions
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// None is 0 and the default, and the five sort keys take 1 to 5.
    /// </summary>
    public enum FileVersionsSortModeType
    {

        None,

        ByVersion,

        ByUploaded,

        ByModified,

        ByOwner,

        BySize
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    /// <summary>
    /// Copy is 0, so a value that is never set means Copy, not Cut.
    /// </summary>
    public enum ClipboardMode
    {
        
        Copy,
        
        Cut,
    }
    /// <summary>
    /// None is 0, and ByName through ByTags take 1 to 5.
    /// </summary>
    public enum FilesSortModeType
    {

        None,

        ByName,

        ByModified,

        ByType,

        BySize,

        ByTags
    }
    /// <summary>
    /// None is 0, so Small, Medium and Large are 1, 2 and 3.
    /// </summary>
    public enum FilesViewIconSize
    {
        None,
        
        Small,
        
        Medium,

        Large,
    }
    /// <summary>
    /// List is 0 and so the default view mode.
    /// </summary>
    public enum FilesViewModeType
    {
        
        List,
        
        Icons,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    /// <summary>
    /// SearchCurrentFolder is 0 and so the default.
    /// </summary>
    public enum SearchMode
    {
        
        SearchCurrentFolder,
        
        SearchAllDrives,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    using System;
    using System.Windows;

    /// <summary>
    /// None is 0 and the default, and the five sort keys take 1 to 5.
    /// </summary>
    public enum SharedFilesSortModeType
    {

        None,

        ByName,

        ByModified,

        BySize,

        ByExpiry,

        ByUser,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    using DorviVio.Windows.Explorer.Messages;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using System;

    /// <summary>
    /// Unlike the other enums here that have a None member, this one puts None last, at 8, so a
    /// field that is never set holds SharedInOutUser (0), not None.
    /// </summary>
    public enum SharedFolderItemType
    {

        SharedInOutUser,

        Shared,

        SharedIn,

        SharedOut,

        FileRequest,

        FileRequestUser,

        ManagedFolders,

        ShareApprovalPending,

        None,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    using DorviVio.Windows.Explorer.Interfaces;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// None is 0 and the default; the members run up to CheckedOut at 13.
    /// </summary>
    public enum ViewMode
    {

        None,

        Storage,

        QuickAccess,

        Shared,

        RecycleBin,

        SharedIn,

        SharedOut,

        ManagedFolders,

        FileRequest,

        Favourite,
        
        History,
        
        Watches,

        ShareApprovalPending,
        
        CheckedOut,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    
    /// <summary>
    /// Values run from Today at 0 to Older at 4. Only ThisWeek and LastWeek carry a Description
    /// attribute, whose text adds a space the member name lacks; the other three members have none.
    /// </summary>
    public enum HistoryGrouping
    {
        
        Today,
        
        Yesterday,
        
        [Description("This Week")]
        ThisWeek,
        
        [Description("Last Week")]
        LastWeek,
        
        Older,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.RecycleBin
{
    using DorviVio.Windows.Explorer.ViewModel.Main;
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// None is 0 and the default, and the five sort keys take 1 to 5.
    /// </summary>
    public enum RecycleBinSortModeType
    {

        None,

        ByName,

        ByDeletedBy,

        ByDeletedOn,

        ByType,

        BySize,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    using System.Windows.Input;
    
    /// <summary>
    /// Admin is 0, so it is the default.
    /// </summary>
    public enum BackupType
    {
        
        Admin,
        
        User,
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    using System;

    /// <summary>
    /// Sync is 0 and the default, with About last at 7.
    /// </summary>
    public enum SettingsWindowPage
    {

        Sync,

        Backup,

        Conflicts,

        StorageSettings,

        UserSettings,

        Activity,

        Debug,

        About
    }
}
namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    using System;
    
    /// <summary>
    /// Unknown is 0 and the default, with Offline last at 7.
    /// </summary>
    public enum SharedFilesMode
    {
        
        Unknown,
        
        SharedIn,
        
        SharedOut,
        
        Shared,
        
        UploadRequests,

        ManagedFolders,

        ShareApprovalPending,

        Offline
    }
}
