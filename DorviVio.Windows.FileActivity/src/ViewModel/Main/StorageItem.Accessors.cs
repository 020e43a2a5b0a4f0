/*
 * Gives the storage item's properties their backing logic: raw field access, text and icons looked
 * up in the WPF application resources, and path and URL strings built by walking the Parent chain
 * up to the RootItem. Each path helper reads another accessor, such as Parents, FullPath or Root,
 * so they build on each other instead of repeating the walk. Parent assignment also re-resolves
 * the TaskFactory from the new root, so attaching an item to a tree is what supplies its
 * scheduler.
 */
using DorviVio.Desktop.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    ///##############################################################################################################################################################################################
    public partial class StorageItem
    {
        ///##############################################################################################################################################################################################
        private static IconInfo GetUnlinkedOverlayIcon() => (Application.Current.Resources["UnlinkedOverlayIcon"] as OverlayIconInfo)?.Icon;
        /// <summary>
        /// The as casts give null, not an exception, when the resource key is absent or holds
        /// another type.
        /// </summary>
        private static OverlayIconInfo[] GetOverlayIcons() => Application.Current.Resources["OverlayIcons"] as OverlayIconInfo[];
        private static Style GetFontAwesomeStyle() => Application.Current.Resources["FontAwesome"] as Style;
        ///##############################################################################################################################################################################################
        private static string GetCreateWorkflowText() => Application.Current.Resources["StringCreateWorkflow"] as string;
        /// <summary>
        /// These return null if the resource string is missing; the workflow, watch and purging
        /// texts below pick between cached static strings rather than calling these each time.
        /// </summary>
        private static string GetEditWorkflowText() => Application.Current.Resources["StringEditWorkflow"] as string;
        private static string GetWatchText() => Application.Current.Resources["StringWatch"] as string;
        private static string GetEditWatchText() => Application.Current.Resources["StringEditWatch"] as string;
        private static string GetFRPurgingText() => Application.Current.Resources["StringFRPurging"] as string;
        ///##############################################################################################################################################################################################
        private TaskFactory GetTaskFactory() => fTaskFactory ?? new TaskFactory(TaskScheduler.Current);
        private void SetTaskFactory(TaskFactory value) => fTaskFactory = value;
        private string GetTitle() => fTitle;
        private void SetTitle(string value) => fTitle = value;
        private FolderItem GetParent() => fParent;
        /// <summary>
        /// The field is set before TaskFactory is read because Root walks up through Parent; if the
        /// top of the new chain is not a RootItem, Root is null, the stored factory becomes null
        /// and the getter falls back.
        /// </summary>
        private void SetParent(FolderItem value)
        {
            fParent = value;
            TaskFactory = Root?.TaskFactory;
        }
        private IconInfo GetIcon() => IconValue;
        private void SetIcon(IconInfo value) => IconValue = value;
        private string GetFileUrl() => FileUrlValue;
        private void SetFileUrl(string value) => FileUrlValue = value;
        private string GetOverlayText() => OverlayTextValue;
        private void SetOverlayText(string value) => OverlayTextValue = value;
        private string GetPathSeparatorValue() => PathSeparatorValue;
        private void SetPathSeparatorValue(string value) => PathSeparatorValue = value;
        private string GetCreateWorkflowTextValue() => CreateWorkflowTextValue;
        private void SetCreateWorkflowTextValue(string value) => CreateWorkflowTextValue = value;
        private string GetEditWorkflowTextValue() => EditWorkflowTextValue;
        private void SetEditWorkflowTextValue(string value) => EditWorkflowTextValue = value;
        private string GetEmptyText() => string.Empty;
        /// <summary>
        /// The is true pattern treats a null IsPurging the same as false, giving the empty string.
        /// </summary>
        private string GetPurgingText() => (IsPurging is true) ? sStringFRPurging : string.Empty;
        /// <summary>
        /// The create text is shown only when neither workflow id has a value; either id alone
        /// selects the edit text.
        /// </summary>
        private string GetWorkflowText() => (!WorkflowReferenceId.HasValue && !WorkflowPermissionReferenceId.HasValue) ? sStringCreateWorkflow : sStringEditWorkflow;
        private string GetWatchText2() => TrackChangesReferenceId.HasValue ? sStringEditWatch : sStringWatch;
        private IconInfo GetOverlayIconValue() => OverlayIconValue;
        private void SetOverlayIconValue(IconInfo value) => OverlayIconValue = value;
        private IconInfo GetSecondaryIconValue() => SecondaryIconValue;
        private void SetSecondaryIconValue(IconInfo value) => SecondaryIconValue = value;
        /// <summary>
        /// Empty messages are turned into null, so callers need check only for null.
        /// </summary>
        private string GetErrorMessage() => (string.IsNullOrEmpty(_errorMessage) ? null : _errorMessage);
        private void SetErrorMessage(string value) => _errorMessage = value;
        /// <summary>
        /// This gives an empty string when there is no root or it has no StorageInfo.
        /// </summary>
        private string GetPathSeparator() => Root?.StorageInfo?.PathSeparator ?? string.Empty;
        private StoragePreviewImage GetPreviewImage() => PreviewImage2;
        private void SetPreviewImage(StoragePreviewImage value) => PreviewImage2 = value;
        ///##############################################################################################################################################################################################
        private RootItem GetRoot()
        {
            StorageItem p = this;
            while (p.Parent != null) p = p.Parent;
            return p as RootItem;
        }
        private string GetRootTitle() => Root.Title;
        /// <summary>
        /// Inserting at index 0 while walking upward orders the list from the root down, for
        /// example Root, Docs, Reports for an item inside Reports; the item itself is not included.
        /// </summary>
        private IList<StorageItem> GetParentsList()
        {
            var p = new List<StorageItem>();
            for (FolderItem cur = Parent; cur != null; cur = cur.Parent)
            {
                p.Insert(0, cur);
            }
            return p;
        }
        /// <summary>
        /// Skip(1) drops the root's title, so parents Root, Docs, Reports give "Docs/Reports"; no
        /// parents, or only the root, gives an empty string.
        /// </summary>
        private string GetParentsPathWithoutRoot()
        {
            var parents = Parents;
            if (parents.Count <= 0) return "";
            return string.Join("/", from p in (parents.Skip(1)) select p.Title);
        }
        /// <summary>
        /// This keeps the root title, so the same chain gives "Root/Docs/Reports".
        /// </summary>
        private string GetParentsPath()
        {
            var parents = Parents;
            return string.Join("/", from p in parents select p.Title);
        }
        private string GetLocationText()
        {
            return Location;
        }
        /// <summary>
        /// The slash is added only when the path is non-empty, so FullPath "Root/Docs" and Title
        /// "a.txt" give "Root/Docs/a.txt", while an empty path gives just "a.txt".
        /// </summary>
        private string BuildFullPathWithTitle()
        {
            string path = FullPath;
            return ((string.IsNullOrEmpty(path) ? "" : path + "/") + Title);
        }
        /// <summary>
        /// This builds the same kind of string from FullPathNoRoot, so a path that would be empty
        /// gives the bare title with no leading slash.
        /// </summary>
        private string BuildFullPathNoRootWithTitle()
        {
            string path = FullPathNoRoot;
            return ((string.IsNullOrEmpty(path) ? "" : path + "/") + Title);
        }
        /// <summary>
        /// Only the separators change; any backslash already in a title stays as it is.
        /// </summary>
        private string GetFullPathWithBackslashes() => FullPathWithTitle.Replace('/', '\\');
        /// <summary>
        /// The first root-URL-length characters are cut off without comparing them to the root URL;
        /// with a 10-character root URL and a 25-character FileUrl, the last 15 characters are
        /// returned.
        /// </summary>
        private string GetRelativeFileUrl()
        {
            string s = null;
            if (!string.IsNullOrEmpty(FileUrl))
            {
                string root_url = Root?.StorageInfo?.Url;
                // When the root URL is missing or not shorter than FileUrl, the whole FileUrl is
                // returned; an empty FileUrl gives null.
                if (!string.IsNullOrEmpty(root_url) && (FileUrl.Length > root_url.Length))
                    s = FileUrl.Substring(root_url.Length);
                else
                    s = FileUrl;
            }
            return s;
        }
        /// <summary>
        /// A null size text is shown as an empty string.
        /// </summary>
        private string GetHrSizeText() => _hrSize ?? "";
        ///##############################################################################################################################################################################################
        private IconInfo IconValue { get => icon; set => icon = value; }
        /// <summary>
        /// Every property in this block is a plain pass-through to one private field, with no
        /// checks and no change notification of its own.
        /// </summary>
        private DateTime CreatedDateValue { get => createdDate; set => createdDate = value; }
        private DateTime ModifiedDateValue { get => created; set => created = value; }
        private DateTime AccessedDateValue { get => accessedDate; set => accessedDate = value; }
        private DateTime SyncedDateValue { get => serverCreated; set => serverCreated = value; }
        private string FileUrlValue { get => fileUrl; set => fileUrl = value; }
        private bool IsPurgingValue { get => isDirectory; set => isDirectory = value; }
        private bool IsDirectoryValue { get => isReadOnly; set => isReadOnly = value; }
        private bool IsReadOnlyValue { get => isHidden; set => isHidden = value; }
        private int SortOrderValue { get => sortOrder; set => sortOrder = value; }
        private string OverlayTextValue { get => fileUrl2; set => fileUrl2 = value; }
        private bool IsLoadedValue { get => checkedOutLock; set => checkedOutLock = value; }
        private string PathSeparatorValue { get => checkOutBy; set => checkOutBy = value; }
        private string CreateWorkflowTextValue { get => createWorkflowText; set => createWorkflowText = value; }
        private string EditWorkflowTextValue { get => editWorkflowText; set => editWorkflowText = value; }
        private bool IsSelectedValue { get => isCanShowProperties; set => isCanShowProperties = value; }
        private bool? NullableFlagValue { get => isPurging; set => isPurging = value; }
        private bool IsExpandedValue { get => isCanPreview; set => isCanPreview = value; }
        private int? TrackChangesIdValue { get => favoriteId; set => favoriteId = value; }
        private int? WorkflowIdValue { get => trackChangesReferenceId; set => trackChangesReferenceId = value; }
        private int? WorkflowPermissionIdValue { get => workflowPermissionId; set => workflowPermissionId = value; }
        private int? PreviewIdValue { get => previewId; set => previewId = value; }
        private bool IsHiddenValue { get => isFolder; set => isFolder = value; }
        private bool IsSharedValue { get => isSelected; set => isSelected = value; }
        private bool IsLockedValue { get => isLocked; set => isLocked = value; }
        private bool IsOfflineValue { get => isOffline; set => isOffline = value; }
        private IconInfo OverlayIconValue { get => overlayIcon; set => overlayIcon = value; }
        private IconInfo SecondaryIconValue { get => secondaryIcon; set => secondaryIcon = value; }
        ///##############################################################################################################################################################################################
    }
}
