/*
 * Holds the private backing state of the main window view model as one part of a partial class:
 * view and sort modes, the busy flag, search settings and visibility flags, which side panel is
 * selected, the folder navigation position, and one state object per side panel. This part only
 * declares the fields and gives some of them start values, and nothing here reads or changes them
 * afterward.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Autofac;
using Autofac.Core;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;
using GongSolutions.Wpf.DragDrop;
using Microsoft.WindowsAPICodePack.Dialogs;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        private ViewMode ViewModeTracked;
        private bool IsBusyTracked;
        /// <summary>
        /// Starts on the first page, index zero.
        /// </summary>
        private int SelectedPageIndexTracked = 0;

        /// <summary>
        /// A public field rather than a property, holding two entries in fixed order, "Tags" first
        /// and "Filename" second, each with its Hint string kept as written.
        /// </summary>
        public List<SearchModeItem> SearchModes = new List<SearchModeItem>()
        {
            new SearchModeItem { Text = "Tags", Hint = "\xE8EC" },
            new SearchModeItem { Text = "Filename", Hint = "\xE8E5" },
        };
        private int _searchSelectedIndex = 0;
        private bool IsSearchEnabledTracked;
        private bool IsSearchResultsVisibleTracked;
        private bool IsFilterVisibleTracked;
        private bool IsSortVisibleTracked;
        private bool IsSharedFilesSelectedTracked;
        private bool IsFavouritesSelectedTracked;
        private bool IsHistorySelectedTracked;
        private bool IsWatchesSelectedTracked;
        /// <summary>
        /// Left null here, like every other reference-type field below that has no initializer.
        /// </summary>
        private List<string> SearchHistoryTermsTracked;
        private List<NewDocumentItem> NewDocumentItemsTracked;
        /// <summary>
        /// Starts as ListMode explicitly. ViewModeTracked and FilesSortModeTracked start at their
        /// enum's default value instead.
        /// </summary>
        private FilesViewMode FilesViewModeTracked = FilesViewMode.ListMode;
        private FilesSortMode FilesSortModeTracked;

        private ObservableCollection<RootItem> RootItemsTracked;
        private ObservableCollection<StorageItem> StorageItemsTracked;
        private IList<object> SelectedFileItemsTracked;
        private IList<object> CheckedItemsTracked;
        private object DropTargetItemTracked;
        private FolderItem RootFolderTracked;
        private FolderItem CurrentFolderTracked;
        private FolderItem PreviousFolderTracked;
        /// <summary>
        /// One state object for each side panel, and all of them start null.
        /// </summary>
        private SharedFilesUCState SharedFilesStateTracked;
        private FavouritesUCState FavouritesStateTracked;
        private HistoryUCState HistoryStateTracked;
        private WatchesUCState WatchesStateTracked;
        private CheckedOutFilesUCState CheckedOutFilesStateTracked;
    }
}
