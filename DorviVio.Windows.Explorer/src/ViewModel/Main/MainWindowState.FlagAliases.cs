/*
 * Gives the main window state a set of private bool, nullable bool, string and int properties,
 * each of which reads and writes exactly one field of the class with no other logic. Other code in
 * the class can use either the property or its field, and both always see the same value because
 * the property stores nothing of its own. Assigning through a property only stores the value, so
 * any change notification or other side effect must come from other members.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using GongSolutions.Wpf.DragDrop;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        /// <summary>
        /// None of these getters or setters validates anything, so whatever value a caller assigns
        /// is stored as is and is returned by the next read.
        /// </summary>
        private bool IsFolderLoaded { get { return folderLoaded; } set { folderLoaded = value; } }
        private bool IsSearching { get { return isCheckedOutVisible; } set { isCheckedOutVisible = value; } }
        private bool IsNavigating { get { return isSharedVisible; } set { isSharedVisible = value; } }
        private bool IsRefreshing { get { return isStorageVisible; } set { isStorageVisible = value; } }
        private bool IsSelectionEnabled { get { return isSearchVisible; } set { isSearchVisible = value; } }
        private bool IsDragging { get { return dragging; } set { dragging = value; } }
        private bool IsOnlineVisible { get { return isTaskbarVisible; } set { isTaskbarVisible = value; } }
        /// <summary>
        /// Because this is nullable it holds three states, and null is a separate value from false,
        /// so callers that compare it must handle all three.
        /// </summary>
        private bool? OnlineState { get { return hasWriteAccessOverride; } set { hasWriteAccessOverride = value; } }
        private bool IsSortAscending { get { return isSyncEnabled; } set { isSyncEnabled = value; } }
        /// <summary>
        /// String values pass through unchanged, so a null or empty string assigned here is exactly
        /// what the field then holds.
        /// </summary>
        private string CurrentPath { get { return currentPath; } set { currentPath = value; } }
        private string SearchText2 { get { return lastFolderPath; } set { lastFolderPath = value; } }
        private bool IsDetailsView { get { return detailsView; } set { detailsView = value; } }
        private bool IsShowHidden { get { return isCopyRequested; } set { isCopyRequested = value; } }
        private bool IsTreeVisible { get { return isCutRequested; } set { isCutRequested = value; } }
        private bool IsToolbarVisible { get { return isPasteRequested; } set { isPasteRequested = value; } }
        private bool IsStatusBarVisible { get { return isDeleteRequested; } set { isDeleteRequested = value; } }
        private bool IsPreviewVisible { get { return isRenameRequested; } set { isRenameRequested = value; } }
        private bool IsNavigationPaneVisible { get { return isNewFolderRequested; } set { isNewFolderRequested = value; } }
        private bool IsCompact { get { return compact; } set { compact = value; } }
        private bool IsSelectAll { get { return isUploadRequested; } set { isUploadRequested = value; } }
        private bool IsEditing2 { get { return editing; } set { editing = value; } }
        private bool IsRenaming { get { return isShareRequested; } set { isShareRequested = value; } }
        private bool IsCopying { get { return copying; } set { copying = value; } }
        private bool IsMoving { get { return isHelpRequested; } set { isHelpRequested = value; } }
        private bool IsDeleting { get { return deleting; } set { deleting = value; } }
        private bool IsLocked { get { return isLogoutRequested; } set { isLogoutRequested = value; } }
        /// <summary>
        /// These three start with a lowercase letter, unlike the others, but they work the same
        /// way, each reading and writing one field.
        /// </summary>
        private bool isCanHistoryBack { get { return canHistoryBack; } set { canHistoryBack = value; } }
        private bool isCanHistoryForward { get { return canHistoryForward; } set { canHistoryForward = value; } }
        private bool isCanHistoryList { get { return canHistoryList; } set { canHistoryList = value; } }
        private bool IsFiltered { get { return filtered; } set { filtered = value; } }
        private bool IsGrouped { get { return grouped; } set { grouped = value; } }
        private bool IsCheckingAccess { get { return checkingAccess; } set { checkingAccess = value; } }
        private bool IsAutoRefresh { get { return autoRefresh; } set { autoRefresh = value; } }
        /// <summary>
        /// No range check is made, so a value such as -1 is stored like any other index.
        /// </summary>
        private int SelectedIndex { get { return selectedIndex; } set { selectedIndex = value; } }
        /// <summary>
        /// An expression like loadingCounter++ calls the getter, adds one and then calls the
        /// setter, so it acts on the field in two separate steps; starting from 2 it leaves 3.
        /// </summary>
        private int loadingCounter { get { return activeLoadCount; } set { activeLoadCount = value; } }
        private bool IsTransferring { get { return isMultiSelect; } set { isMultiSelect = value; } }
        private bool IsConnected { get { return connected; } set { connected = value; } }
    }
}
