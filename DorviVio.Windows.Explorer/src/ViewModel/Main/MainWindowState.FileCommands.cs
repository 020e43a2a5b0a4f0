/*
 * Exposes the command surface of MainWindowState as ICommand properties, so UI code can bind to
 * and invoke each action without knowing how it is carried out. Every setter is private, so only
 * members of MainWindowState can assign a command, while any outside caller can only read it and
 * call CanExecute or Execute.
 */
using DorviVio.Windows.Explorer.Interfaces;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.Main;

public partial class MainWindowState : IWaitableFilesViewModel
{
    /// <summary>
    /// Each property stays null until the class assigns it, so calling Execute through one before
    /// that throws a NullReferenceException.
    /// </summary>
    public ICommand PreviewStorageFileCommand { get; private set; }
    public ICommand OpenStorageFileCommand { get; private set; }
    public ICommand DownloadFilesCommand { get; private set; }
    public ICommand UploadFilesCommand { get; private set; }
    /// <summary>
    /// This property and SelectAllChanged are ICommand like the rest despite lacking the Command
    /// suffix; bindings resolve them by these exact names.
    /// </summary>
    public ICommand BreadcrumbsCurrentItemChanged { get; private set; }
    public ICommand SelectAllChanged { get; private set; }

    public ICommand AddToSyncCommand { get; private set; }
    public ICommand RemoveFromSyncCommand { get; private set; }
    public ICommand SyncNowCommand { get; private set; }
    public ICommand SyncTraceCommand { get; private set; }

    public ICommand CheckOutFileCommand { get; private set; }
    public ICommand CheckInFileCommand { get; private set; }
    public ICommand UndoCheckOutFileCommand { get; private set; }
    public ICommand ChangeFilesViewModeCommand { get; private set; }
    public ICommand ChangeFilesSortModeCommand { get; private set; }
    public ICommand ListViewCommitEditingCommand { get; private set; }
    public ICommand ListViewCancelEditingCommand { get; private set; }
    public ICommand TasksQueueRemoveItemCommand { get; private set; }
    public ICommand HistoryBackCommand { get; private set; }
    public ICommand HistoryForwardCommand { get; private set; }
    public ICommand HistoryItemClickCommand { get; private set; }
    public ICommand GotoUpLevelCommand { get; private set; }
    public ICommand RefreshCurrentFolderCommand { get; private set; }
    public ICommand SearchCommand { get; private set; }
    public ICommand CancelSearchCommand { get; private set; }
    public ICommand ClipboardCopyFromStorageCommand { get; private set; }
    public ICommand ClipboardCutFromStorageCommand { get; private set; }
    public ICommand ClipboardPasteToStorageCommand { get; private set; }
    public ICommand CopyPathCommand { get; private set; }
    public ICommand NewFolderCommand { get; private set; }
    public ICommand NewDocumentCommand { get; private set; }
    public ICommand CopyPlainPathCommand { get; private set; }
    public ICommand SendAsLinkCommand { get; private set; }
    public ICommand ClearTasksQueueCommand { get; private set; }
    public ICommand ItemCancelCommand { get; private set; }
    public ICommand LoadedCommand { get; private set; }
    public ICommand ClosePreviewIfOpenedCommand { get; private set; }
    /// <summary>
    /// Renaming any property here breaks every binding that refers to it by its old name.
    /// </summary>
    public ICommand UnloadedCommand { get; private set; }
}
