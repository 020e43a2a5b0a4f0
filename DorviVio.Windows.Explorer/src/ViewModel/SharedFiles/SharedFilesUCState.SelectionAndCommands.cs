/*
 * Holds the selection state, permission flags and command properties of the shared-files view
 * state. Copy availability is derived from a private support flag, the shared-in mode flag and the
 * current selection. A tri-state select-all value turns null into true, except while
 * selection-change processing is running. The commands are exposed as ICommand properties with
 * private or protected setters.
 */
#pragma warning disable CS0067, CS8981, CS8600, CS8625, CS0169, CS8618, NU1903, CA1416, CS8603, CS0414
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using System;
using System.Windows.Input;
#nullable disable annotations
namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles {
    public partial class SharedFilesUCState {
        public bool IsCanDownloadSharedFiles { get; set; }

        public bool IsCanCopy {
            get {
                // Copy needs all three conditions. For example, support true and mode true but
                // nothing selected gives false.
                if (IsSupportCopyFromShared && IsSharedInMode) {
                    return IsAnyFileSelected;
                }
                return false;
            }
        }

        /// <summary>
        /// The property is private, so copy support can only be switched on from inside this class.
        /// </summary>
        private bool IsSupportCopyFromShared { get; set; }

        public bool IsCanEditShare { get; set; }

        public bool IsCanEditFileRequest { get; set; }

        public bool IsAnyFileSelected { get; set; }

        public bool IsSingleFileSelected { get; set; }

        public Nullable<bool> IsAllFilesAndFoldersSelected {
            get {
                return this.isAllFilesAndFoldersSelected;
            }

            set {
                // This logs the stored value before the assignment, not the incoming value.
                Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);
                // A checkbox's indeterminate state arrives as null and is stored as true. While
                // isSelectedFilesChangedProcessing is set, null is kept as null, so the header can
                // show a partial selection.
                if (!value.HasValue && !isSelectedFilesChangedProcessing) {
                    isAllFilesAndFoldersSelected = true;
                } else {
                    isAllFilesAndFoldersSelected = value;
                }
            }
        }

        public bool IsCheckBoxColumnVisible {
            get {
                // The checkbox column is always visible, whatever the mode.
                return true;
            }
        }

        public bool IsContextMenuVisible {
            get {
                // The context menu appears exactly when at least one item is selected.
                return IsAnyFileSelected;
            }
        }

        /// <summary>
        /// This property has no backing field here; both directions go through GetPath and SetPath.
        /// </summary>
        public SharedFilesPath Path { get => GetPath(); set => SetPath(value); }

        public SharedFilesLoaderTask Loader { get; private set; }

        public SharedFileItem ParentItem { get; set; }

        public ICommand FileMouseLeftDoubleClickCommand { get; private set; }

        /// <summary>
        /// A protected setter lets derived classes replace this command, unlike the private-set
        /// commands.
        /// </summary>
        public ICommand SelectedFilesChangedCommand { get; protected set; }

        public ICommand SelectedFileChangedCommand { get; protected set; }

        public ICommand GotoFolderCommand { get; protected set; }

        public ICommand ChangeFilesViewModeCommand { get; private set; }

        public ICommand ChangeFilesSortModeCommand { get; private set; }

        public ICommand EditFileRequestCommand { get; private set; }

        public ICommand CreateFileRequestCommand { get; private set; }

        public ICommand RevokeFileRequestCommand { get; private set; }

        public ICommand RemovePermissionCommand { get; private set; }

        public ICommand ShowManagePermissionsCommand { get; private set; }

        public ICommand DownloadSharedFilesCommand { get; private set; }

        public ICommand DownloadSharedFileCommand { get; private set; }

        public ICommand DownloadRequestedFilesCommand { get; private set; }

        public ICommand OpenSharedFileCommand { get; private set; }

        public ICommand PreviewSharedFileCommand { get; private set; }

        public ICommand OpenFileLocationCommand { get; private set; }

        public ICommand EditShareCommand { get; private set; }

        public ICommand RemoveShareCommand { get; private set; }

        public ICommand ExpandGroupChangedCommand { get; protected set; }

        public ICommand SendApproveReminderCommand { get; protected set; }

        public ICommand CopyCommand { get; protected set; }
    }
}
