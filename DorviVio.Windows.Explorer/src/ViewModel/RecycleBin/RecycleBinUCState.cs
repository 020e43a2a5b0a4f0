using Autofac;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.RecycleBin
{
  /// <summary>
  /// This is state view model of one of recycle bin user control.
  /// </summary>
  [NotifyPropertyChanged]
  [AddINotifyPropertyChangedInterface]
  [Log(AttributeExclude = true)]
  public class RecycleBinUCState : ISortableViewModel
  {
    #region Private data members

    private static Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The value starts as false, meaning nothing is selected, rather than null.
    /// </summary>
    private bool? isAllFilesAndFoldersSelected = false;

    protected bool isSelectedFilesChangedProcessing = false;

    private bool isLoading = false;

    private FilesViewMode filesViewMode;

    private RecycleBinSortMode filesSortMode;

    private ObservableCollection<RecycleBinItem> rbFiles;

    private IList<object> selectedFiles;

    private object selectedFile;

    private bool isOnline;

    private bool isAnyFileSelected;

    private ICommand selectedFilesChangedCommand;

    private ICommand selectedFileChangedCommand;

    private ICommand changeFilesViewModeCommand;

    private ICommand changeFilesSortModeCommand;

    private ICommand downloadFilesCommand;

    private ICommand removeRecycleBinItemsCommand;

    private ICommand restoreRecycleBinItemsCommand;

    private IMainWindowState _parentViewModel;

    #endregion

    public RecycleBinUCState(ILifetimeScope resolver, IMainWindowState parentViewModel)
    {
      _parentViewModel = parentViewModel;
      // Collections and modes are initialised here so that bindings and ChangeFilesViewMode never
      // see null before the first SetFiles.
      SelectedFiles = new List<object>();
      FilesViewMode = FilesViewMode.ListMode;
      FilesSortMode = new RecycleBinSortMode();
      RbFiles = new ObservableCollection<RecycleBinItem>();
      SelectedFilesChangedCommand = new DelegateCommand(SelectedFilesChangedExecute);
      SelectedFileChangedCommand = new DelegateCommand(SelectedFileChanged);
      ChangeFilesViewModeCommand = new RelayCommand<FilesViewMode>(ChangeFilesViewMode);
      ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);
      // The download command is shared with the parent view model and is null when no parent is
      // given.
      downloadFilesCommand = parentViewModel?.DownloadFilesCommand;
      // The remove and restore commands get the parent as their IWaitableFilesViewModel, so they
      // work against the parent's waiting state.
      removeRecycleBinItemsCommand = resolver.Resolve<RemoveRecycleBinItemsCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), parentViewModel));
      restoreRecycleBinItemsCommand = resolver.Resolve<RestoreRecycleBinItemsCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), parentViewModel));
    }

    #region Public data members

    /// <summary>
    /// Gets and sets value that indicates whether user control is being loading.
    /// </summary>
    public bool IsLoading
    {
      get { return isLoading; }
      set { isLoading = value; }
    }

    /// <summary>
    /// Gets the value that indicates whether user control is not loading.
    /// </summary>
    public bool IsNotLoading
    {
      // This is the inverse of IsLoading, for bindings that need the negated value.
      get { return !IsLoading; }
    }

    /// <summary>
    /// Gets the reference to the view mode type of user control.
    /// </summary>
    public FilesViewMode FilesViewMode
    {
      get { return filesViewMode; }
      private set { filesViewMode = value; }
    }

    /// <summary>
    /// Gets the reference to the sort mode type of user control.
    /// </summary>
    public RecycleBinSortMode FilesSortMode
    {
      get { return filesSortMode; }
      private set { filesSortMode = value; }
    }

    /// <summary>
    /// This exposes the recycle bin sort mode through the base type that ISortableViewModel
    /// requires.
    /// </summary>
    public SortModeBase SortMode => FilesSortMode;

    /// <summary>
    /// Gets and sets the collection of recycle bin objects.
    /// </summary>
    public ObservableCollection<RecycleBinItem> RbFiles
    {
      get { return rbFiles; }
      set { rbFiles = value; }
    }

    /// <summary>
    /// This is non-null only in list mode, so the hidden icon view holds no items while the list
    /// view is shown.
    /// </summary>
    public ObservableCollection<RecycleBinItem> RbFilesLV
    {
      get { return IsListMode ? RbFiles : null; }
    }

    /// <summary>
    /// This is non-null only in icons mode, which is the mirror of RbFilesLV.
    /// </summary>
    public ObservableCollection<RecycleBinItem> RbFilesIV
    {
      get { return IsIconsMode ? RbFiles : null; }
    }

    /// <summary>
    /// Gets and sets the list of recycle bin objects that are still selected.
    /// The list is refreshed every time selected recycle bin object changed into any one within the list.
    /// The collection is used to for multiple selection throughout the recycle bin project.
    /// </summary>
    public IList<object> SelectedFiles
    {
      get { return selectedFiles; }
      set { selectedFiles = value; }
    }

    /// <summary>
    /// Gets and Sets the value of the selected file changed.
    /// </summary>
    public object SelectedFile
    {
      get { return selectedFile; }
      set { selectedFile = value; }
    }

    /// <summary>
    /// Gets and sets the value that indicates whether user control is in online mode.
    /// If in online mode, it indicates that DorviVio desktop client is connected to server,
    /// while, in offline mode, there is no communication with server.
    /// </summary>
    public bool IsOnline
    {
      get { return isOnline; }
      set { isOnline = value; }
    }

    /// <summary>
    /// Gets and sets the value that indicates whether any file has been selected.
    /// </summary>
    public bool IsAnyFileSelected
    {
      get { return isAnyFileSelected; }
      set { isAnyFileSelected = value; }
    }

    /// <summary>
    /// Gets the value that indicates whether the list is in list mode.
    /// </summary>
    public bool IsListMode
    {
      get { return FilesViewMode.Type == FilesViewModeType.List; }
    }

    /// <summary>
    /// Gets the value that indicates whether the list is in icon mode.
    /// </summary>
    public bool IsIconsMode
    {
      get { return FilesViewMode.Type == FilesViewModeType.Icons; }
    }

    /// <summary>
    /// Gets and sets the value to indicate whether all files and folders have been selected.
    /// </summary>
    public bool? IsAllFilesAndFoldersSelected
    {
      get { return isAllFilesAndFoldersSelected; }

      [Log]
      set
      {
        Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);
        // The tri-state checkbox hands null to this setter when the user clicks through it, so
        // outside selection processing null means "select all" and becomes true. While
        // SelectedFilesChangedExecute runs, null is kept, because there it means only some items
        // are selected.
        if (value == null && !isSelectedFilesChangedProcessing)
        {
          isAllFilesAndFoldersSelected = true;// As default the null is mapped to true. Represents All selected (All)
        }
        else
        {
          isAllFilesAndFoldersSelected = value;
        }
      }
    }

    /// <summary>
    /// Gets and sets the command used to process the files that have been selected.
    /// </summary>
    public ICommand SelectedFilesChangedCommand
    {
      get { return selectedFilesChangedCommand; }
      protected set { selectedFilesChangedCommand = value; }
    }

    /// <summary>
    /// Gets and sets the command used to process the file that has been selected.
    /// </summary>
    public ICommand SelectedFileChangedCommand
    {
      get { return selectedFileChangedCommand; }
      protected set { selectedFileChangedCommand = value; }
    }

    /// <summary>
    /// Gets the command that changes the view mode of recycle bin objects list.
    /// </summary>
    public ICommand ChangeFilesViewModeCommand
    {
      get { return changeFilesViewModeCommand; }
      private set { changeFilesViewModeCommand = value; }
    }

    /// <summary>
    /// Gets the command that changes the sort mode of recycle bin objects list.
    /// </summary>
    public ICommand ChangeFilesSortModeCommand
    {
      get { return changeFilesSortModeCommand; }
      private set { changeFilesSortModeCommand = value; }
    }

    /// <summary>
    /// Gets the command to download recycle bin object from server.
    /// </summary>
    public ICommand DownloadFilesCommand
    {
      get { return downloadFilesCommand; }
    }

    /// <summary>
    /// Gets the command to remove recycle bin objects.
    /// </summary>
    public ICommand RemoveRecycleBinItemsCommand
    {
      get { return removeRecycleBinItemsCommand; }
    }

    /// <summary>
    /// Gets the command to restore recycle bin objects.
    /// </summary>
    public ICommand RestoreRecycleBinItemsCommand
    {
      get { return restoreRecycleBinItemsCommand; }
    }

    /// <summary>
    /// Sets the collection of recycle bin objects.
    /// </summary>
    /// <param name="files">The collection of recycle bin objects.</param>
    [Log]
    public void SetFiles(IEnumerable<RecycleBinItem> files)
    {
      try
      {
        RbFiles = new ObservableCollection<RecycleBinItem>(files);
        // The setting is a semicolon-separated list. Empty entries are dropped and each entry is
        // lowercased and prefixed with a dot, so "JPG;png;" becomes ".jpg" and ".png". A null
        // setting yields an empty list, and then no thumbnails are shown.
        var thumbSupportedExtensions = (Configuration.Instance.UserSettings.ThumbnailSupportedExtensions ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ConvertAll(e => "." + e.ToLower());
        foreach (var file in RbFiles)
        {
          // Items always start unselected after a reload, whatever state they came in with.
          file.IsSelected = false;
          // The lowercased extension is matched against the lowercased list, so the comparison
          // ignores case.
          if (thumbSupportedExtensions.Contains(System.IO.Path.GetExtension(file.Title)?.ToLower()))
          {
            file.PreviewImage?.ShowThumbnail();
          }
        }
        // A new sort mode instance with the same type and direction is assigned rather than
        // reusing the old one, so the property changes and bindings can re-apply the current sort
        // to the freshly created collection.
        FilesSortMode = new RecycleBinSortMode { Type = FilesSortMode.Type, SortDirection = FilesSortMode.SortDirection };
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "Failed to set recycle bin files.");
      }
    }

    #endregion

    #region Protected members

    /// <summary>
    /// The action to be invoked when the selected recycle bin object changed.
    /// </summary>
    /// <param name="oSelectedItem">The selected recycle bin object.</param>
    [Log]
    protected virtual void SelectedFileChanged(object oSelectedItem)
    {
      // Anything that is not a RecycleBinItem clears the single selection to null.
      SelectedFile = oSelectedItem as RecycleBinItem;
    }

    /// <summary>
    /// The action to be invoked when the selected recycle bin objects changed.
    /// </summary>
    /// <param name="oSelectedItems">The selected recycle bin objects.</param>
    [Log]
    protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
    {
      // The flag must be set before IsAllFilesAndFoldersSelected is assigned below, or the setter
      // would turn the partial-selection null into true. The finally clears it even on the early
      // return or an exception.
      isSelectedFilesChangedProcessing = true;
      try
      {
        // Arguments that are not an IList<object> are ignored, and the previous selection and
        // status bar values stay as they were.
        if (!(oSelectedItems is IList<object> selectedItems))
        {
          return;
        }
        SelectedFiles = selectedItems;
        IEnumerable<RecycleBinItem> items = selectedItems.Cast<RecycleBinItem>();
        IsAnyFileSelected = items.Count() > 0;
        // Maps the selection count to the tri-state value. With 5 items, 5 selected gives true, 0
        // selected gives false, and 3 selected gives null. An empty list with nothing selected
        // gives false, not true.
        IsAllFilesAndFoldersSelected = selectedItems.Count > 0 && selectedItems.Count == RbFiles.Count ? true : selectedItems.Count == 0 ? false : (bool?)null;
        if (_parentViewModel != null)
        {
          _parentViewModel.StatusInfo.SelectedCount = selectedItems.Count;
          // The status bar total is the sum of Size over the selected items, for example 3 items of
          // 10, 20 and 30 give 60.
          _parentViewModel.StatusInfo.SelectedSize = items.Sum(rbi => rbi.Size);
        }
      }
      finally
      {
        isSelectedFilesChangedProcessing = false;
      }
    }

    /// <summary>
    /// Updates recycle bin objects list by the new view mode.
    /// </summary>
    /// <param name="mode">The new view mode that instructs how the recycle bin objects to display.</param>
    private void ChangeFilesViewMode(FilesViewMode mode)
    {
      // The selection is captured before the view mode changes. Switching modes swaps which bound
      // collection is non-null, and the newly shown control may report a different selection.
      var selectedItems = SelectedFiles;
      var selectedFile = SelectedFile;
      try
      {
        FilesViewMode = mode;
      }
      finally
      {
        // This runs in finally so that item selection is restored from the captured list even if
        // the mode change throws.
        RbFiles.ToList().ForEach(f =>
          f.IsSelected = selectedItems.Contains(f));
        // The previous single selection is kept only if that item is still selected. Otherwise it
        // is cleared to null.
        SelectedFile = (selectedFile as RecycleBinItem)?.IsSelected == true ? selectedFile : null;
      }
    }

    /// <summary>
    /// Updates recycle bin objects list by the new sort mode.
    /// </summary>
    /// <param name="modeValue">The new sort mode that instructs how the recycle bin objects to display.</param>
    private void ChangeFilesSortMode(object modeValue)
    {
      if (modeValue is RecycleBinSortModeType)
      {
        // Changing the sort type keeps the current direction. A new instance is assigned so the
        // property change is raised.
        FilesSortMode = new RecycleBinSortMode { Type = (RecycleBinSortModeType)modeValue, SortDirection = FilesSortMode.SortDirection };
      }
      else if (modeValue is ListSortDirection)
      {
        // Changing the direction keeps the current sort type. Arguments of any other type are
        // ignored.
        FilesSortMode = new RecycleBinSortMode { Type = FilesSortMode.Type, SortDirection = (ListSortDirection)modeValue };
      }
    }

    #endregion

    #region Command Callback

    /// <summary>
    /// Implements the callback function to monitor sorting mode when it is changed by user.
    /// </summary>
    /// <param name="sortMemberPath">Represents sort mode type.</param>
    /// <param name="sortDirection">Represents sort direction, ascending or descending.</param>
    public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
    {
      // The grid reports sorting by member path. A null, empty or unrecognised path leaves the
      // sort type unchanged.
      if (!string.IsNullOrEmpty(sortMemberPath))
      {
        if ("Title".Equals(sortMemberPath))
        {
          FilesSortMode.Type = RecycleBinSortModeType.ByName;
        }
        else if ("OwnerFullname".Equals(sortMemberPath))
        {
          FilesSortMode.Type = RecycleBinSortModeType.ByDeletedBy;
        }
        else if ("DeleteTime".Equals(sortMemberPath))
        {
          FilesSortMode.Type = RecycleBinSortModeType.ByDeletedOn;
        }
        else if ("FileType".Equals(sortMemberPath))
        {
          FilesSortMode.Type = RecycleBinSortModeType.ByType;
        }
        else if ("Size".Equals(sortMemberPath))
        {
          FilesSortMode.Type = RecycleBinSortModeType.BySize;
        }
      }
      // The direction is applied in every case, including a null direction and an unrecognised or
      // empty path.
      FilesSortMode.SortDirection = sortDirection;
    }

    #endregion
  }
}
