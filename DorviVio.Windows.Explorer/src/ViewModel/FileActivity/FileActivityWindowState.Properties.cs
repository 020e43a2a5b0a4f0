using System.Collections.ObjectModel;
using System.Windows.Input;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity;

public partial class FileActivityWindowState : ICancelableViewModel, IWaitableViewModel
{
    #region Properties
    /// <summary>
    /// The export Command for all transfer history tab
    /// </summary>
    public ICommand ExportAllCommand { get; private set; }

    /// <summary>
    /// The export Command for my transfer history tab
    /// </summary>
    public ICommand ExportMyCommand { get; private set; }

    /// <summary>
    /// The export Command for sync history tab
    /// </summary>
    public ICommand ExportSyncCommand { get; private set; }

    public ICommand ScrollChangedCommand { get; private set; }

    public ICommand ClearNotificationsCommand { get; private set; }

    public ICommand ClearFailCommand { get; private set; }

    /// <summary>
    /// Cancel and Retry of one item of the lists (the item is the parameter), as the main
    /// window's ItemCancelCommand.
    /// </summary>
    public ICommand ItemCancelCommand => GetCancelCommand();

    public ICommand ItemRetryCommand => GetRetryCommand();

    /// <summary>
    /// Set only inside this class, since the setter is private.
    /// </summary>
    public IView View { get; private set; }

    /// <summary>
    /// Transfers started by the current user, shown in the my transfer history tab and exported by
    /// ExportMyCommand.
    /// </summary>
    public ObservableCollection<FileActivityItem> MyQueue { get; } = [];

    /// <summary>
    /// Every transfer, shown in the all transfer history tab and exported by ExportAllCommand.
    /// </summary>
    public ObservableCollection<FileActivityItem> AllQueue { get; } = [];

    public ObservableCollection<FileActivityItem> SyncQueue { get; } = [];

    /// <summary>
    /// Items that failed; ClearFailCommand empties this collection.
    /// </summary>
    public ObservableCollection<FileActivityItem> FailedItems { get; } = [];

    public ObservableCollection<NotificationItem> Notifications { get; } = [];
    #endregion


    private bool isCancelling;

    private bool isBusy;

    private bool isLoading;

    /// <summary>
    /// The window's waiting state (IWaitableViewModel).
    /// </summary>
    public bool IsLoadingFiles { get => isLoading; set => isLoading = value; }

    /// <summary>
    /// Starts at 1 rather than 0; any logic reading this counter depends on that starting value.
    /// </summary>
    private int shownSkippedItemNotificationCount = 1;
}
