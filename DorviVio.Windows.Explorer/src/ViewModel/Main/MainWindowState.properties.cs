/*
 * Holds the main explorer window's state as properties: loading flags, search and sort choices,
 * the folder tree, file collections and selection lists. Every member except ItemsToSelect carries
 * PostSharp's Log attribute, so its accessors are logged; ItemsToSelect is excluded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.UI;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.ViewModel.Main;
partial class MainWindowState
{
    [Log(AttributeUseFullTypeName = true)]
    public string StringWatchAction { get; set; }

    [Log(AttributeUseFullTypeName = true)]
    public bool IsLoadingFolders { get; set; }

    [Log(AttributeUseFullTypeName = true)]
    public bool IsLoadingFiles { get; set; }

    [Log(AttributeUseFullTypeName = true)]
    public SearchModeItem SearchSelectedValue { get; set; }

    [Log(AttributeUseFullTypeName = true)]
    public List<string> MediaPlayerExtensions { get; private set; } = new();

    [Log(AttributeUseFullTypeName = true)]
    public List<NewDocumentItem> NewDocuments { get; private set; } = new();

    /// <summary>
    /// Builds a new list from _platformData on each read, so callers get a fresh list whose edits
    /// don't reach the source; it is null while _platformData is null.
    /// </summary>
    [Log(AttributeUseFullTypeName = true)]
    public List<DriveCategory> DriveCategories => _platformData?.DriveCategories.ToList();

    [Log(AttributeUseFullTypeName = true)]
    public FilesViewMode FilesViewMode { get; private set; }

    [Log(AttributeUseFullTypeName = true)]
    public FilesSortMode FilesSortMode { get; set; } = FilesSortMode.Name;

    /// <summary>
    /// Get-only, so this one instance stays fixed; it starts as a modified-time sort with IsDesc
    /// set to true, apart from FilesSortMode, which defaults to Name.
    /// </summary>
    [Log(AttributeUseFullTypeName = true)]
    public SortModeBase SortMode { get; } = new ModifiedSortMode() { IsDesc = true };

    [Log(AttributeUseFullTypeName = true)]
    public ObservableCollection<RootItem> FoldersTree { get; set; } = new ObservableCollection<RootItem>();

    [Log(AttributeUseFullTypeName = true)]
    public ObservableCollection<StorageItem> FilesList { get; set; } = new();

    /// <summary>
    /// Get-only, unlike FilesList, so the collection instance never changes and anything holding it
    /// keeps the same object; contents must be changed in place.
    /// </summary>
    [Log(AttributeUseFullTypeName = true)]
    public ObservableCollection<StorageItem> FilesListLV { get; } = new();

    [Log(AttributeUseFullTypeName = true)]
    public ObservableCollection<StorageItem> FilesListIV { get; } = new();

    [Log(AttributeUseFullTypeName = true)]
    public IList<object> SelectedFiles { get; set; }

    [Log(AttributeExclude = true)]
    public IList<object> ItemsToSelect { get; set; }

}
