using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Tasks;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Sync
{
  /// <summary>
  /// Constants used in DorviVio Sync project
  /// </summary>
  public static class Constants
  {
    /// <summary>
    /// Name of main sync timer (full sync)
    /// </summary>
    public const string MAIN_SYNC_TIMER_NAME = "MainSyncTimer";
    /// <summary>
    /// Name of sync common service timer. Timer synced files if FSW is inactive
    /// </summary>
    public const string SYNC_COMMON_SERVICE_TIMER_NAME = "SyncCommonServiceTimer";
    /// <summary>
    /// Name of check for update timer.
    /// </summary>
    public const string CHECK_FOR_UPDATE_TIMER_NAME = "CheckForUpdateTimer";
    /// <summary>
    /// Name of backup timer. Used for comparing sources by backup
    /// </summary>
    public const string BACKUP_TIMER_NAME = "BackupTimer";
  }
}

namespace DorviVio.Windows.Sync.Attributes
{
  /// <summary>
  /// DorviVio task priority
  /// </summary>
  public enum Priority
  {
    /// <summary>
    /// Normal priority
    /// </summary>
    Normal = 0,

    /// <summary>
    /// High priority
    /// </summary>
    High = 1
  }

  /// <summary>
  /// DorviVio task priority attribute
  /// </summary>
  [AttributeUsageAttribute(AttributeTargets.Class)]
  public class PriorityAttribute : Attribute
  {
    /// <summary>
    /// Priority property
    /// </summary>
    public Priority Priority { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    public PriorityAttribute()
    {
    }

    /// <summary>
    /// Constructor with priority param
    /// </summary>
    /// <param name="priority"></param>
    public PriorityAttribute(Priority priority)
    {
      // Without this argument the priority is Normal, the enum's zero value.
      Priority = priority;
    }
  }
}

namespace DorviVio.Windows.Sync.Services
{
  /// <summary>
  /// Service tracking the sync status and notifying about its changes
  /// </summary>
  public class SyncProgressService : Interfaces.ISyncStatusProvider
  {
    private Interfaces.IFileActivityHandler _fileActivityHandler;
    private GalaSoft.MvvmLight.Messaging.IMessenger _messenger;

    /// <summary>
    /// Status of sync
    /// </summary>
    public bool IsSyncing { get; private set; }

    /// <summary>
    /// These type fields are not read by the shown members; the add handler compares against
    /// MainSyncTask directly.
    /// </summary>
    private static Type syncTaskType = typeof(Tasks.MainSyncTask);
    private static Type[] syncTaskTypes = new Type[] { syncTaskType, typeof(Tasks.DriveSyncTask), typeof(Tasks.FolderSyncTask), typeof(Tasks.Remote.RemoteFileSyncTask), typeof(Tasks.Local.LocalFileSyncTask) };

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="fileActivityHandler"></param>
    /// <param name="messenger"></param>
    public SyncProgressService(Interfaces.IFileActivityHandler fileActivityHandler, IMessenger messenger)
    {
      _messenger = messenger;
      _fileActivityHandler = fileActivityHandler;

      // With no handler there are no events, so IsSyncing stays false for the life of the service.
      if (_fileActivityHandler != null)
      {
        _fileActivityHandler.TaskAdded += FileActivityHandler_TaskAdded;
        _fileActivityHandler.TaskStarted += FileActivityHandler_TaskStarted;
        _fileActivityHandler.TaskFinished += FileActivityHandler_TaskFinished;
      }
    }

    private void FileActivityHandler_TaskAdded(IEnumerable<FileActivity.ViewModel.FileActivity.FileActivityItem> faItems)
    {
      // The work runs off the raising thread so subscribers of SyncStatusMessage never block the
      // queue that raised the event; as a result the order of status messages across events is not
      // guaranteed.
      Task.Run(() =>
      {
        // Only items that are timer items carrying MainSyncTask as their type switch syncing on
        // here; other added items wait for TaskStarted. The status is set and sent even if it was
        // already true.
        if (faItems.Any(faItem => (faItem as Timers.FileActivityTimerItem)?.TaskType == typeof(MainSyncTask)))
        {
          IsSyncing = true;
          // IsPaused is left at its default false in every message this service sends.
          _messenger.Send(new SyncStatusMessage() { IsSyncing = IsSyncing });
        }
      });
    }

    private void FileActivityHandler_TaskStarted(FileActivity.Tasks.FileActivityTask faTask)
    {
      Task.Run(() =>
      {
        // The IsSyncing check keeps repeated starts from re-sending the same true status. A null
        // Item is treated as not a sync action.
        if (faTask.Item?.IsSyncAction == true && IsSyncing == false)
        {
          IsSyncing = true;
          _messenger.Send(new SyncStatusMessage() { IsSyncing = IsSyncing });
        }
      });
    }

    private void FileActivityHandler_TaskFinished(FileActivity.Tasks.FileActivityTask faTask)
    {
      Task.Run(() =>
      {
        // Non-sync tasks never change the status on finish, matching the start handler.
        if (faTask.Item?.IsSyncAction == true)
        {
          // The handlers run on thread-pool tasks, so two finishes can overlap; the lock makes
          // each read-compute-publish sequence atomic with respect to other finishes. The add and
          // start handlers do not take this lock, so a start can still interleave with a finish.
          lock (this)
          {
            // Recomputed from the queue rather than cleared outright, so syncing stays true while
            // any other sync item is queued, running, or retrying with fewer than 3 failed
            // attempts. An item with 3 or more failures no longer counts, so a file that keeps
            // failing cannot hold the status on forever.
            var isSyncing = _fileActivityHandler.QueueItems
              .Any(faItem => 
                      faItem.IsSyncAction && 
                      (
                        faItem.IsQueue || 
                        faItem.IsProgress ||
                        (faItem.IsRetrying && faItem.FailedAttempts < 3)
                      )
                      && faItem != faTask.Item);

            var isSyncChanged = IsSyncing != isSyncing;
            IsSyncing = isSyncing;

            // A message goes out only on a real transition, so subscribers do not get a
            // false-to-false or true-to-true notice each time a sync task finishes.
            if (isSyncChanged)
              _messenger.Send(new SyncStatusMessage() { IsSyncing = IsSyncing });
          }
        }
      });
    }
  }

  /// <summary>
  /// Type of sync
  /// </summary>
  public enum SyncType
  {
    /// <summary>
    /// Default sync
    /// </summary>
    Default = 0,

    /// <summary>
    /// Sync by FileSystemWatcher
    /// </summary>
    FSW = 1,

    /// <summary>
    /// Sync by backup
    /// </summary>
    Backup = 2
  }
}

namespace DorviVio.Windows.Sync.Interfaces
{
  /// <summary>
  /// Interface for File Activity task handler
  /// </summary>
  public interface IFileActivityHandler
  {
    /// <summary>
    /// Returns all Items in the queue
    /// </summary>
    IReadOnlyCollection<FileActivity.ViewModel.FileActivity.FileActivityItem> QueueItems { get; }

    /// <summary>
    /// Returns all Items in the FSW queue
    /// </summary>
    IReadOnlyCollection<Timers.FileActivitySyncItem> FSWQueueItems { get; }

    /// <summary>
    /// Occurs when task added to Queue
    /// </summary>
    event Action<IEnumerable<FileActivity.ViewModel.FileActivity.FileActivityItem>> TaskAdded;

    /// <summary>
    /// Occurs when task removed from Queue
    /// </summary>
    event Action<IEnumerable<FileActivity.ViewModel.FileActivity.FileActivityItem>> TaskRemoved;

    /// <summary>
    /// Occurs when task status changed
    /// </summary>
    event Action<FileActivity.ViewModel.FileActivity.FileActivityItem> TaskStatusChanged;

    /// <summary>
    /// Occurs task started
    /// </summary>
    event Action<FileActivity.Tasks.FileActivityTask> TaskStarted;

    /// <summary>
    /// Occurs task finished
    /// </summary>
    event Action<FileActivity.Tasks.FileActivityTask> TaskFinished;

    /// <summary>
    /// Is any task running
    /// </summary>
    bool IsAnyTaskRunning { get; }

    /// <summary>
    /// Is any sync task running
    /// </summary>
    bool IsAnySyncTaskRunning { get; }

    /// <summary>
    /// Is folder sync task running with path
    /// </summary>
    /// <param name="path">Folder path</param>
    /// <returns>True if task running, otherwise - false</returns>
    bool IsFolderSyncTaskRunning(string path);

    /// <summary>
    /// Pause queue
    /// </summary>
    void Pause();

    /// <summary>
    /// Resume queue
    /// </summary>
    void Resume();

    /// <summary>
    /// Pause sync (IF NEEDED)
    /// </summary>
    void PauseSync(bool isCancelRunningTasks = false);

    /// <summary>
    /// Resume sync (IF NEEDED)
    /// </summary>
    void ResumeSync();

    /// <summary>
    /// Add task to queue
    /// </summary>
    /// <param name="item">FileActivityItem</param>
    void AddToQueue(FileActivity.ViewModel.FileActivity.FileActivityItem item);

    /// <summary>
    /// Add tasks to queue
    /// </summary>
    /// <param name="items">FileActivityItem collection</param>
    void AddToQueue(IEnumerable<FileActivity.ViewModel.FileActivity.FileActivityItem> items);

    /// <summary>
    /// Remove task from queue. If task in progress - cancel it
    /// </summary>
    /// <param name="item"></param>
    /// <param name="cancelTask"></param>
    /// <returns>True if removing task is successfull</returns>
    bool RemoveFromQueue(FileActivity.ViewModel.FileActivity.FileActivityItem item, bool cancelTask = true);

    /// <summary>
    /// Cancels queued or running tasks and waits for sync all completed
    /// </summary>
    /// <returns>True if cancelling and waiting completed successfully</returns>
    Task<bool> CancelAllTaskAndWait(bool isShowProgress, string path = null);
  }

  /// <summary>
  /// Interface providing FileSystemWatcher status
  /// </summary>
  public interface IFileSystemWatcherStatusProvider
  {
    /// <summary>
    /// Time of the last NFQ event
    /// </summary>
    DateTime LastNFQEventTime { get; }
  }

  /// <summary>
  /// Interface for handling opened files
  /// </summary>
  public interface IOpenedFilesHandler
  {
    /// <summary>
    /// Is there an opened file with full name
    /// </summary>
    /// <param name="fullName">Full name of file</param>
    /// <returns>True if file is opened, otherwise - false</returns>
    bool IsExistsOpenedFile(string fullName);

    /// <summary>
    /// Run task for opening file
    /// </summary>
    /// <param name="storageItem"></param>
    /// <param name="localPath"></param>
    /// <param name="parameters"></param>
    void RunOpenFileTask(FileActivity.ViewModel.Main.StorageItem storageItem, string localPath, FileActivity.ViewModel.FileActivity.Parameters.FileActivityItemParameters parameters);
  }

  /// <summary>
  /// Interface providing sync status
  /// </summary>
  public interface ISyncStatusProvider
  {
    /// <summary>
    /// Status of sync
    /// </summary>
    bool IsSyncing { get; }
  }

  /// <summary>
  /// Interface for timer running tasks
  /// </summary>
  public interface ITimer
  {
    /// <summary>
    /// Timer interval
    /// </summary>
    TimeSpan Interval { get; set; }

    /// <summary>
    /// Is timer restarted automatically
    /// </summary>
    bool IsAutoRestart { get; }

    /// <summary>
    /// Type of task run by timer
    /// </summary>
    Type TaskType { get; }

    /// <summary>
    /// Parameter of task run by timer
    /// </summary>
    object TaskParameter { get; }

    /// <summary>
    /// Start timer
    /// </summary>
    void Start();

    /// <summary>
    /// Stop timer
    /// </summary>
    void Stop();

    /// <summary>
    /// Restart timer
    /// </summary>
    void Restart();

    /// <summary>
    /// Pause timer
    /// </summary>
    void Pause();

    /// <summary>
    /// Resume timer
    /// </summary>
    void Resume();

    /// <summary>
    /// Occurs when timer callback finished
    /// </summary>
    event Action<object> CallbackFinished;
  }
}

namespace DorviVio.Windows.Sync.Messages
{
  /// <summary>
  /// Message for AD error connection status
  /// </summary>
  public class ADConnectionErrorMessage
  {
    /// <summary>
    /// Indicating if the pc is still joined to domain, if pc is still joined to domain, error message will show no auth to server
    /// </summary>
    public bool IsPcJoined { get; set; }
  }

  /// <summary>
  /// Backup actions
  /// </summary>
  public enum BackupAction
  {
    /// <summary>
    /// Nothing
    /// </summary>
    Default,

    /// <summary>
    /// Add to backup queue
    /// </summary>
    AddToBackup,

    /// <summary>
    /// Remove from backup queue
    /// </summary>
    RemoveFromBackup,

    /// <summary>
    /// Upload is started
    /// </summary>
    StartUpload,

    /// <summary>
    /// Upload is ended
    /// </summary>
    EndUpload,

    /// <summary>
    /// Upload with error
    /// </summary>
    Error
  }

  /// <summary>
  /// Backup message
  /// </summary>
  public class BackupMessage
  {
    /// <summary>
    /// Action
    /// </summary>
    public BackupAction BackupAction { get; set; }

    /// <summary>
    /// Paths of backuped items
    /// </summary>
    public List<string> Paths { get; set; }
  }

  /// <summary>
  /// Message on cancel all queued upload items
  /// </summary>
  public class CancelAllQueuedUploadItemsMessage
  {
    /// <summary>
    /// Returns ESFiles upload items cancelled
    /// </summary>
    public List<ESFiles> UploadItems { get; } = new List<ESFiles>();
  }

  /// <summary>
  /// Message on check for update completed
  /// </summary>
  public class CheckedForUpdateMessage
  {

  }

  /// <summary>
  /// Message for clearing overlay cache
  /// </summary>
  public class ClearOverlayCacheMessage
  {

  }

  /// <summary>
  /// Automaic or manual check for file removement
  /// </summary>
  public class CheckCanRemoveFileMessage
  {
    /// <summary>
    /// Full name of checked file 
    /// </summary>
    public string FullName { get; private set; }

    /// <summary>
    /// Flag canremove file
    /// </summary>
    public bool IsCanRemove { get; set; } = true;

    /// <summary>
    /// FileActivityItem of checked file 
    /// </summary>
    public FileActivity.ViewModel.FileActivity.FileActivityItem FileActivityItem { get; set; }

    /// <summary>
    /// Contructor
    /// </summary>
    /// <param name="fullName"></param>
    public CheckCanRemoveFileMessage(string fullName)
    {
      // Receivers report their answer by setting IsCanRemove; it starts true, so removal is
      // allowed unless some receiver vetoes it.
      FullName = fullName;
    }
  }

  /// <summary>
  /// Automatic or manual check for file sync
  /// </summary>
  public class CheckCanSyncFileMessage
  {
    /// <summary>
    /// Relative path of checked file
    /// </summary>
    public string RelativePath { get; private set; }

    /// <summary>
    /// Flag cansync file
    /// </summary>
    public bool IsCanSync { get; set; } = true;

    /// <summary>
    /// FileActivityItem of checked file 
    /// </summary>
    public FileActivity.ViewModel.FileActivity.FileActivityItem FileActivityItem { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="relativePath"></param>
    public CheckCanSyncFileMessage (string relativePath)
    {
      // IsCanSync starts true, so syncing goes ahead unless some receiver of this message sets it
      // to false.
      RelativePath = relativePath;
    }
  }

  /// <summary>
  /// Message for upload of file status by backup
  /// </summary>
  public class BackupUploadStatusMessage
  {
    /// <summary>
    /// Result
    /// </summary>
    public BackupAction BackupAction { get; set; }

    /// <summary>
    /// File
    /// </summary>
    public ESFiles File { get; set; }
  }

  /// <summary>
  /// Message for FileSystemWatcher
  /// </summary>
  public class FileSystemWatcherMessage
  {
    /// <summary>
    /// Flag determines the process can start the task
    /// </summary>
    public bool IsCanStartTask { get; set; } = true;
  }

  /// <summary>
  /// Message on empty settings
  /// </summary>
  public class EmptySettingsMessage
  {
  }

  /// <summary>
  /// Message on enqueue upload items
  /// </summary>
  public class EnqueueUploadItemsMessage
  {
    /// <summary>
    /// Contructor
    /// </summary>
    public EnqueueUploadItemsMessage(List<ESFiles> queueItems)
    {
      // A null list leaves QueueItems empty instead of throwing; items are copied into a list the
      // message owns, so later changes to the caller's list are not seen.
      if (queueItems != null)
        QueueItems.AddRange(queueItems);
    }

    /// <summary>
    /// Returns ESFiles upload items ready to add to queue
    /// </summary>
    public List<ESFiles> QueueItems { get; } = new List<ESFiles>();
  }

  /// <summary>
  /// Syncing status
  /// </summary>
  public enum SyncingStatus
  {
    /// <summary>
    /// Sync started
    /// </summary>
    Start,

    /// <summary>
    /// Sync ended
    /// </summary>
    End
  }

  /// <summary>
  /// File syncing message
  /// </summary>
  public class FileSyncingMessage
  {
    /// <summary>
    /// File
    /// </summary>
    public FileActivity.ViewModel.Main.StorageItem File { get; set; }

    /// <summary>
    /// Syncing status
    /// </summary>
    public SyncingStatus SyncingStatus { get; set; }
    
    /// <summary>
    /// Determines that the file was renamed
    /// </summary>
    public bool IsRename { get; set; }

    /// <summary>
    /// Determines that the file was deleted
    /// </summary>
    public bool IsDelete { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="file"></param>
    /// <param name="syncingStatus"></param>
    public FileSyncingMessage(FileActivity.ViewModel.Main.StorageItem file, SyncingStatus syncingStatus)
    {
      File = file;
      SyncingStatus = syncingStatus;
    }
  }

  /// <summary>
  /// Folder Syncing message
  /// </summary>
  public class FolderSyncingMessage
  {
    /// <summary>
    /// Folder
    /// </summary>
    public FileActivity.ViewModel.Main.FolderItem Folder { get; set; }


    /// <summary>
    /// Syncing status
    /// </summary>
    public SyncingStatus SyncingStatus { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="folder"></param>
    /// <param name="syncingStatus"></param>
    public FolderSyncingMessage(FileActivity.ViewModel.Main.FolderItem folder, SyncingStatus syncingStatus)
    {
      Folder = folder;
      SyncingStatus = syncingStatus;
    }
  }

  /// <summary>
  /// Message about process error: 004's ProcessExceptionMessage, which the tray's handler takes,
  /// under the name the sync's tasks send
  /// </summary>
  public class ProcessErrorMessage : GalsaRio.Common.Messages.ProcessExceptionMessage
  {
    /// <summary>
    /// Exception
    /// </summary>
    public Exception Error { get => Exception; set => Exception = value; }
  }

  /// <summary>
  /// Message on sync status change
  /// </summary>
  public class SyncStatusMessage
  {
    /// <summary>
    /// Is sync running
    /// </summary>
    public bool IsSyncing { get; set; }

    /// <summary>
    /// Retrun isPaused property
    /// </summary>
    public bool IsPaused { get; set; }
  }

  /// <summary>
  /// New update available message
  /// </summary>
  public class UpdateAvailableMessage
  {
    /// <summary>
    /// Version
    /// </summary>
    public Version Version { get; set; }

    /// <summary>
    /// URL for updating
    /// </summary>
    public string UpdateUrl { get; set; }

    /// <summary>
    /// Changelogs
    /// </summary>
    public string ReleaseNotes { get; set; }

    /// <summary>
    /// Default constructor
    /// </summary>
    public UpdateAvailableMessage()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="version"></param>
    /// <param name="updateUrl"></param>
    /// <param name="changes"></param>
    public UpdateAvailableMessage(Version version, string updateUrl, string changes)
    {
      Version = version;
      UpdateUrl = updateUrl;
      ReleaseNotes = changes;
    }
  }
}

namespace DorviVio.Windows.Sync.Messages.FileSystemWatcher
{
  /// <summary>
  /// When file was created by DorviVio FileSystemWatcher
  /// </summary>
  public class FileCreatedMessage
  {
    /// <summary>
    /// Path
    /// </summary>
    public string Path { get; private set; }

    /// <summary>
    /// Contructor
    /// </summary>
    public FileCreatedMessage(string path)
    {
      Path = path;
    }
  }
}

namespace DorviVio.Windows.Sync.Exceptions.FileActivity
{
  /// <summary>
  /// Exception on file which is already opened
  /// </summary>
  public class FileAlreadyOpenedException : Exception
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public FileAlreadyOpenedException() : base(Resources.LocaleStrings.Instance.StringFileAlreadyOpenedWarning)
    {
    }
  }
}

namespace DorviVio.Windows.Sync.Resources
{
  /// <summary>
  /// Container for all language strings
  /// </summary>
  public class LocaleStrings
  {
    private static System.Windows.ResourceDictionary sLocaleStrings;

    private static LocaleStrings sInstance;
    /// <summary>
    /// Returns singlton instance of the class
    /// </summary>
    public static LocaleStrings Instance { get { if (sInstance == null) new LocaleStrings(null); return sInstance; } }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="localized"></param>
    public LocaleStrings(System.Windows.ResourceDictionary localized)
    {
      // The base strings come from LocaleStrings.xaml embedded in this assembly, found through a
      // pack URI built from the assembly name, so renaming the assembly or moving the file breaks
      // every lookup.
      var localeStrings = new System.Windows.ResourceDictionary();
      localeStrings.Source = new Uri("pack://application:,,,/" + GetType().Assembly.GetName().Name + ";component/Resources/LocaleStrings.xaml");
      sLocaleStrings = new System.Windows.ResourceDictionary();
      sLocaleStrings.MergedDictionaries.Add(localeStrings);
      // The localized dictionary is merged after the base one; WPF searches merged dictionaries
      // from last to first, so a key present in both resolves to the localized text and missing
      // keys fall back to the base.
      if (localized != null)
        sLocaleStrings.MergedDictionaries.Add(localized);
      // Every construction replaces the shared static dictionary and instance, so creating a new
      // LocaleStrings swaps the language for all existing users, including instances made earlier.
      sInstance = this;
    }

    /// <summary>
    /// String showing on open psd file
    /// </summary>
    public string StringFileAlreadyOpenedWarning { get { return sLocaleStrings["StringFileAlreadyOpenedWarning"] as string; } }

    /// <summary>
    /// String showing on open MS Office temp file
    /// </summary>
    public string StringMSOfficeTempFileWarning { get { return sLocaleStrings["StringMSOfficeTempFileWarning"] as string; } }

  }
}

namespace DorviVio.Windows.Sync.Tasks.Remote
{
  /// <summary>
  /// Statuses of remote ES file
  /// </summary>
  public enum CheckESFileForReuploadResult
  {
    /// <summary>
    /// Skip
    /// </summary>
    DonotReupload = 0,

    /// <summary>
    /// Local file newer then remote
    /// </summary>
    LocalFileNewer = 1,

    /// <summary>
    /// Local file in upload queue
    /// </summary>
    FileInUploadQueue = 2,

    /// <summary>
    /// Local file in folder, which contain only files in upload queue
    /// </summary>
    FolderContainFilesInUploadQueue = 3
  }
}

namespace DorviVio.Windows.Sync.ViewModel.LocalDbRepair
{
  /// <summary>
  /// Statuses of local file for DorviVio db repairing
  /// </summary>
  public enum LocalDbRepairFileStatus
  {
    /// <summary>
    /// File doesn't exist
    /// </summary>
    NotExist,

    /// <summary>
    /// File size different
    /// </summary>
    SizeDifferent,

    /// <summary>
    /// File last modified date different 
    /// </summary>
    LastModTimeDifferent
  }
}

namespace DorviVio.Windows.Sync.ViewModel.Sync
{
  /// <summary>
  /// Results of file processing
  /// </summary>
  public enum FileProcessResult
  {
    /// <summary>
    /// Processed successfully
    /// </summary>
    SUCCESS = 0,

    /// <summary>
    /// Processing failed
    /// </summary>
    FAIL = 1,

    /// <summary>
    /// Download broken
    /// </summary>
    DOWNLOAD_BROKEN = 2,

    /// <summary>
    /// Processing failed, failure ignored
    /// </summary>
    FAIL_IGNORE = 4,

    /// <summary>
    /// Sync aborted
    /// </summary>
    SYNC_ABORTED = 5
  }
}
