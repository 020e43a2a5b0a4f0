/*
 * Holds the view state for a list of history files: the loaded items, the current selection, the
 * view and sort modes, and the commands the view binds to. Selection events from the view go to
 * SelectedFilesChangedExecute, which derives the any, single and all selection flags. The
 * three-state "all selected" flag reads isSelectedFilesChangedProcessing to tell a computed
 * partial state apart from a value arriving from the view. Opening a file goes through the parent
 * window state, while folder opening and history clearing reuse commands taken from the parent or
 * resolved from the Autofac scope.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Autofac;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Explorer.Commands.History;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess;

[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public class HistoryUCState
{
    #region Private Fields

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private bool? isAllFilesAndFoldersSelected = false;
    /// <summary>
    /// True only while SelectedFilesChangedExecute runs; the IsAllFilesAndFoldersSelected setter
    /// reads it to decide how to treat null.
    /// </summary>
    protected bool isSelectedFilesChangedProcessing = false;
    #endregion

    #region Protected Properties

    protected IMainWindowState ParentViewModel;

    #endregion

    #region Public Properties

    public bool IsLoading { get; set; }
    public bool IsNotLoading => !IsLoading;

    public FilesViewMode FilesViewMode { get; private set; }

    public FilesSortMode FilesSortMode { get; private set; }

    public ObservableCollection<HistoryFileInfoEx> HistoryFiles { get; set; }

    public IList<object> SelectedFiles { get; set; }

    public object SelectedFile { get; set; }

    public bool IsListMode => FilesViewMode.Type == FilesViewModeType.List;

    public bool IsIconsMode => FilesViewMode.Type == FilesViewModeType.Icons;

    public bool IsOnline { get; set; }
    public bool IsAnyFileSelected { get; set; }
    public bool IsSingleFileSelected { get; set; }

    public bool? IsAllFilesAndFoldersSelected
    {
        get { return isAllFilesAndFoldersSelected; }
        set
        {
            Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);
            // Null is kept only when set during selection processing, meaning a partial selection;
            // a null from anywhere else becomes true.
            if (value == null && !isSelectedFilesChangedProcessing)
            {
                isAllFilesAndFoldersSelected = true;
            }
            else
            {
                isAllFilesAndFoldersSelected = value;
            }
        }
    }
    #endregion

    #region Presentation Logic

    public ICommand FileMouseLeftDoubleClickCommand { get; private set; }

    public ICommand SelectedFilesChangedCommand { get; protected set; }
    public ICommand SelectedFileChangedCommand { get; protected set; }

    public ICommand ChangeFilesViewModeCommand { get; private set; }
    public ICommand ChangeFilesSortModeCommand { get; private set; }
    public ICommand OpenFileLocationCommand { get; }
    public ICommand ClearHistoryItemsCommand { get; }


    protected virtual void FileDoubleClickExecute(HistoryFileInfoEx selectedItem)
    {
        // Files open by URL and size through the parent; folders are passed to
        // OpenFileLocationCommand instead.
        if (!selectedItem.IsFolder)
            ParentViewModel?.OpenFileByUrl(selectedItem.URL, selectedItem.Size);
        else
            OpenFileLocationCommand?.Execute(selectedItem);
    }

    protected virtual void SelectedFileChanged(object oSelectedItem)
    {
        SelectedFile = oSelectedItem as HistoryFileInfoEx;
    }

    protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
    {
        try
        {
            isSelectedFilesChangedProcessing = true;
            if (oSelectedItems is IList<object> selectedItems)
            {
                SelectedFiles = selectedItems;
                IsAnyFileSelected = selectedItems.Count() > 0;
                IsSingleFileSelected = selectedItems.Count() == 1;
                // Example with 5 history files: 5 selected gives true, 0 gives false, 3 gives
                // null. With no history files and nothing selected the result is false.
                IsAllFilesAndFoldersSelected = selectedItems.Count > 0 && selectedItems.Count == HistoryFiles.Count ? true : selectedItems.Count == 0 ? false : null;
            }
        }
        finally
        {
            // Reset in finally so that, even after an exception, a later null from the view is
            // again mapped to true.
            isSelectedFilesChangedProcessing = false;
        }
    }

    #endregion

    #region State Properties Actions

    private void ChangeFilesViewMode(FilesViewMode mode)
    {
        // Both selections are captured before the mode is assigned, so the finally block can
        // restore item flags from the earlier selection even if the assignment throws.
        var selectedItems = SelectedFiles;
        var selectedItem = SelectedFile;

        try
        {
            FilesViewMode = mode;
        }
        finally
        {
            // Each item's IsSelected is set from membership in the captured list, so items that
            // were not selected are cleared.
            HistoryFiles.ToList().ForEach(f =>
                f.IsSelected = selectedItems.Contains(f)
            );

            // The single selected item is kept only if it is a HistoryFileInfoEx still marked
            // selected after the restore; otherwise it becomes null.
            SelectedFile = (selectedItem as HistoryFileInfoEx)?.IsSelected ?? false ? selectedItem : null;
        }
    }

    private void ChangeFilesSortMode(object modeValue)
    {
        if (modeValue is FilesSortModeType)
        {
            // A new instance is assigned instead of changing the current one, so the FilesSortMode
            // reference changes. The other half of the mode is copied over, and arguments of any
            // other type are ignored.
            FilesSortMode = new FilesSortMode { Type = (FilesSortModeType)modeValue, SortDirection = FilesSortMode.SortDirection };
        }
        else if (modeValue is ListSortDirection)
        {
            FilesSortMode = new FilesSortMode { Type = FilesSortMode.Type, SortDirection = (ListSortDirection)modeValue };
        }
    }

    /// <summary>
    /// Unlike ChangeFilesSortMode, this changes the existing FilesSortMode in place. Only "Title"
    /// and "Size" change the type; other paths keep it.
    /// </summary>
    public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
    {
        if (!string.IsNullOrEmpty(sortMemberPath))
        {
            if ("Title".Equals(sortMemberPath))
            {
                FilesSortMode.Type = FilesSortModeType.ByName;
            }
            else if ("Size".Equals(sortMemberPath))
            {
                FilesSortMode.Type = FilesSortModeType.BySize;
            }
        }

        // The direction is always overwritten, including with null.
        FilesSortMode.SortDirection = sortDirection;
    }

    #endregion


    public void SetFiles(IEnumerable<HistoryFileInfoEx> files)
    {
        HistoryFiles = new ObservableCollection<HistoryFileInfoEx>(files);
        // The same type and direction are copied into a new instance, so the sort mode gets a new
        // reference for the new list.
        FilesSortMode = new FilesSortMode { Type = FilesSortMode.Type, SortDirection = FilesSortMode.SortDirection };
    }

    public HistoryUCState(ILifetimeScope resolver, IMainWindowState parentViewModel)
    {
        ParentViewModel = parentViewModel;
        SelectedFiles = new List<object>();

        FilesViewMode = FilesViewMode.ListMode;
        FilesSortMode = new FilesSortMode();

        FileMouseLeftDoubleClickCommand = new RelayCommand<HistoryFileInfoEx>(FileDoubleClickExecute);
        SelectedFilesChangedCommand = new DelegateCommand(SelectedFilesChangedExecute);
        SelectedFileChangedCommand= new DelegateCommand(SelectedFileChanged);
        ChangeFilesViewModeCommand = new RelayCommand<FilesViewMode>(ChangeFilesViewMode);
        ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);

        // Null when there is no parent; FileDoubleClickExecute calls it through a null check.
        OpenFileLocationCommand = parentViewModel?.OpenFileLocationCommand;
        // The parent is passed to the resolved command as its IWaitableFilesViewModel dependency.
        ClearHistoryItemsCommand = resolver.Resolve<ClearHistoryItemsCommand>(
            new TypedParameter(typeof(IWaitableFilesViewModel), parentViewModel));
    }
}
