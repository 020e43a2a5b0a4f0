/*
 * Holds the per-item state of a StorageItem and presents its root, drive, parent chain and several
 * path forms as read-only properties. None of the path properties caches a value: each read calls
 * its helper again, so the result reflects the item's state at the time of that read, and repeated
 * reads repeat the work.
 */
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    public partial class StorageItem
    {
        private IconInfo icon;

        private DateTime createdDate;

        private DateTime created;

        private DateTime accessedDate;

        private DateTime serverCreated;

        private string fileUrl;

        private bool isDirectory;

        private bool isReadOnly;

        private bool isHidden;

        // Read and written by the private accessors at the end of StorageItem.Accessors.cs.
        private int sortOrder;
        private string fileUrl2;
        private bool checkedOutLock;
        private string checkOutBy;
        private string createWorkflowText;
        private string editWorkflowText;
        private bool isCanShowProperties;
        /// <summary>
        /// Nullable, so null is a third state separate from false, and it starts as null.
        /// </summary>
        private bool? isPurging;
        private bool isCanPreview;
        /// <summary>
        /// These ids start as null rather than 0, so 0 can be a real value.
        /// </summary>
        private int? favoriteId;
        private int? trackChangesReferenceId;
        private int? workflowPermissionId;
        private int? previewId;
        private bool isFolder;
        private bool isSelected;
        private bool isLocked;
        private bool isOffline;
        private IconInfo overlayIcon;
        private IconInfo secondaryIcon;

        /// <summary>
        /// The private auto-properties stay null until assigned.
        /// </summary>
        private TaskFactory fTaskFactory { get; set; }

        private string fTitle { get; set; }

        private FolderItem fParent { get; set; }

        /// <summary>
        /// The private setter means only this class can assign it, and a read returns whatever
        /// GetPreviewImage yields, which need not be the value last set.
        /// </summary>
        public StoragePreviewImage FileIconUrl { private set { SetPreviewImage(value); } get { return GetPreviewImage(); } }

        public RootItem Root { get { return GetRoot(); } }

        public string Drive { get => this.GetRootTitle(); }

        public IList<StorageItem> Parents { get { return GetParentsList(); } }

        public string Location { get { return GetParentsPathWithoutRoot(); } }

        public string FullPath { get { return GetParentsPath(); } }

        public string FullPathNoRoot { get { return GetLocationText(); } }

        public string FullPathWithTitle { get { return BuildFullPathWithTitle(); } }

        public string FullPathWithTitleNoRoot { get { return BuildFullPathNoRootWithTitle(); } }

        public string RelativePath { get { return GetFullPathWithBackslashes(); } }

        public string RelativeUrl { get { return GetRelativeFileUrl(); } }
    }
}
