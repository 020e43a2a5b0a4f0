namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    using System;
    using System.Threading.Tasks;

    using PostSharp.Patterns.Model;
    using PropertyChanged;

    using System.Windows;

    using Microsoft.Extensions.Logging;

    using DorviVio.Windows.FileActivity.Properties;



    using GalsaRio.Common;
    using GalsaRio.Log;

    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Base class for <see cref="DorviVio.Windows.FileActivity.ViewModel.Main.FileItem"/> and <see cref="DorviVio.Windows.FileActivity.ViewModel.Main.FolderItem"/>.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class StorageItem
    {
        # region Const

        /// <summary>
        /// This is a left,top,right,bottom string with only the right side variable. Formatting it
        /// with 5 gives "0,0,5,0".
        /// </summary>
        private const string MARGIN_TEMPLATE = "0,0,{0},0";

        private const int ICON_WITH = 15;

        private const int MARGIN_VALUE_FAVOURITES = 5;

        #endregion

        # region Public properties

        /// <summary>
        /// Margin for favourite icon.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string MarginForFavourites { get; }

        /// <summary>
        /// Margin for changes items.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string MarginForTrackChanges { get; }

        /// <summary>
        /// This and the other get-only strings never change after construction, so they are kept
        /// out of automatic change notification.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string PaddingForTitle { get; }

        private static IconInfo sUnlinkedOverlayIcon => GetUnlinkedOverlayIcon();

        protected static OverlayIconInfo[] sOverlayIcons => GetOverlayIcons();

        protected static Style sFontAwesomeStyle => GetFontAwesomeStyle();

        protected static string sStringCreateWorkflow => GetCreateWorkflowText();

        protected static string sStringEditWorkflow => GetEditWorkflowText();

        protected static string sStringWatch => GetWatchText();

        protected static string sStringEditWatch => GetEditWatchText();

        public static string sStringFRPurging => GetFRPurgingText();

        public TaskFactory TaskFactory { get => GetTaskFactory(); set => SetTaskFactory(value); }

        /// <summary>
        /// The title of the folder or file
        /// </summary>
        public virtual string Title { get; set; }

        /// <summary>
        /// This is null for an item with no parent folder. Code walking up the tree must stop
        /// there.
        /// </summary>
        public FolderItem Parent { get => GetParent(); set => SetParent(value); }

        public IconInfo Icon { get; set; }

        public DateTime Modified { get; set; }

        public DateTime Created { get; set; }

        public DateTime ServerModified { get; set; }

        public DateTime ServerCreated { get; set; }

        public string Version { get; set; }

        public bool IsShared { get; set; }

        public bool IsSharedAsDrive { get; set; }

        public bool IsSynced { get; set; }

        /// <summary>
        /// This is derived from IsSynced and is never stored separately. A setter here would let
        /// the two disagree.
        /// </summary>
        public bool IsNotSynced => IsSynced == false;

        public int VersionsCount { get; set; }

        public string FileUrl { get; set; }

        public bool CheckedOutLock { get; set; }

        public string CheckOutBy { get; set; }

        public string ModifiedBy { get; set; }

        public string FileType { get; set; }

        /// <summary>
        /// The file extension if file
        /// </summary>
        public virtual string Extension { get; }

        /// <summary>
        /// Gets whether this item is checked out or not
        /// </summary>
        public bool IsCheckedOut
        {
            // Both null and empty CheckOutBy mean the item is not checked out, so clearing the
            // name is enough to end a check-out here.
            get { return !string.IsNullOrEmpty(this.CheckOutBy); }
        }

        /// <summary>
        /// Check if this item is checked out by me
        /// </summary>
        public bool IsCheckedOutByMe
        {
            // This is computed from CheckOutBy and CheckedOutLock and has no backing field. It
            // relies on the NotifyPropertyChanged aspect to raise its change when either source
            // changes.
            get
            {
                // Without this guard, an item that is not checked out but has CheckedOutLock false
                // would be reported as checked out by me.
                if (IsCheckedOut == false)
                    return false;

                // A checked-out item counts as checked out by the current user only when
                // CheckedOutLock is false. A set lock means someone else holds the check-out.
                return !this.CheckedOutLock;
            }
        }

        /// <summary>
        /// Show properties option
        /// </summary>
        public bool IsCanShowProperties { get; set; }

        /// <summary>
        /// if this document is purging...
        /// </summary>
        public bool? IsPurging { get; set; }

        /// <summary>
        /// Show Preview option
        /// </summary>
        public bool IsCanPreview { get; set; }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string StringFRPurging => GetPurgingText();

        /// <summary>
        /// Favorite Id
        /// </summary>
        public int? FavoriteId { get; set; }

        /// <summary>
        /// Track Changes Reference Id
        /// </summary>
        public int? TrackChangesReferenceId { get; set; }

        /// <summary>
        /// Workflow Reference Id
        /// </summary>
        public int? WorkflowReferenceId { get; set; }

        /// <summary>
        /// Workflow Permission Reference Id
        /// </summary>
        public int? WorkflowPermissionReferenceId { get; set; }

        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public string StringWorkflowAction => GetWorkflowText();

        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public string StringWatchAction => GetWatchText2();

        public virtual bool IsFolder { get; set; }

        public bool IsSelected { get; set; }

        #endregion
    }
}
