/*
 * Holds one entry of a shared-files list: the file, its owner and the share's settings such as
 * expiry, download counts, link and notification state. Items link upward through Parent to form a
 * tree, and the path properties walk that chain on each read to build slash-joined strings. Root
 * follows the same chain to the topmost item. Clone gives a shallow copy.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GongSolutions.Wpf.DragDrop.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using PropertyChanged;
using AvFolderItem = DorviVio.Windows.FileActivity.ViewModel.Main.FolderItem;
using AvStorageItem = DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem;
using SharedFolderItem = DorviVio.Windows.Explorer.ViewModel.Main.SharedFolderItem;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    /// <summary>
    /// Both attributes raise change notifications for settable properties; members marked
    /// DoNotNotify and IgnoreAutoChangeNotification are left out and recomputed whenever read.
    /// </summary>
    [PostSharp.Patterns.Model.NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class SharedFileItem : ICloneable
    {
        /// <summary>
        /// PreviewImage is created last, after User, File and Mode are set, and is given this item.
        /// </summary>
        public SharedFileItem(string title, SharedFilesMode mode)
        {
            User = new UserItem(null);
            File = new StorageItem(title);
            Mode = mode;
            PreviewImage = new SharedPreviewImage(this, mode);
        }

        /// <summary>
        /// internal use to identify each portion which part of uplink data
        /// </summary>
        public StorageAccess Access { get; set; }
        /// <summary>
        /// for integrity feature
        /// </summary>
        public string DriveName { get; set; }

        public string Location { get; set; }
        public StorageItem File { get; set; }

        // user info , key information 
        public UserItem User { get; set; }
        public DateTime ExpireAt { get; set; }
        // privilege
        public bool IsNoExpiry { get; set; } = false;
        // notifications
        public bool IsNotifications => ((int)NotificationState) != 0;
        /// <summary>
        /// Any nonzero value makes IsNotifications true.
        /// </summary>
        public NotificationState NotificationState { get; set; }
        public bool IsViewOnly { get; set; }
        public bool IsOtp { get; set; }
        public bool Message { get; set; }

        public string ShareId { get; set; }
        public int NumberOfDownload { get; set; }
        public int RemainingDownloads { get; set; }
        public string Link { get; set; }
        public ViewSupportStatus ViewSupportStatus { get; set; }

        public string FileTitle => File?.Title;
        /// <summary>
        /// Returns DateTime.MinValue when no File is set, so sorting by date still works.
        /// </summary>
        public DateTime FileModified => File == null ? DateTime.MinValue : File.Modified;
        public string UserFullName => User?.FullName;
        public UploadRequestStatus Status { get; set; }

        /// <summary>
        /// Derived from Status; this attribute lets PostSharp accept the property in its dependency
        /// analysis.
        /// </summary>
        [PostSharp.Patterns.Model.SafeForDependencyAnalysis]
        public bool IsPurging => Status == UploadRequestStatus.purging;
        /// <summary>
        /// Gives the shared purging text from StorageItem while Status is purging, otherwise an
        /// empty string.
        /// </summary>
        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public string StringFRPurging { get { if (IsPurging) { return StorageItem.sStringFRPurging; } else { return string.Empty; } } }

        public int TotalFiles { get; set; }

        public SharedFilesMode Mode { get; set; }

        public SharedFileItem Parent { get; set; }

        public SharedPreviewImage PreviewImage { get; private set; } = null;

        public bool IsUpLevelItem { get; set; }
        public bool IsDownLevelItem { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// True only when File is the FileActivity FolderItem type.
        /// </summary>
        public bool IsFolder => File is AvFolderItem;

        /// <summary>
        /// indicate this is grouped item
        /// </summary>
        /// 
        public bool IsGroupItem { get; set; } = false;

        /// <summary>
        /// Starts as an empty list, so it is not null unless set to null.
        /// </summary>
        public List<SharedFileItem> GroupItems { get; set; } = new List<SharedFileItem>();

        public string Guid { get; set; }

        // for integrity issue
        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public string FullPath
        {
            // Joins the titles of all ancestors from the top down and leaves out this item's own
            // title; for C under B under A the result is "A/B", and a top-level item gives "".
            get
            {
                List<string> path = new List<string>();
                var RootParent = Parent;
                while (RootParent != null)
                {
                    path.Insert(0, RootParent.File.Title);

                    RootParent = RootParent.Parent;

                }

                return string.Join("/", path);
            }
        }

        /// <summary>
        /// get path items, ignored the first file item
        /// </summary>
        /// <returns></returns>
        /// 
        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        private List<string> PathItems
        {
            // Works like FullPath but stops at the first ancestor whose File is a SharedFolderItem
            // and leaves that ancestor out; for A (shared folder) > B > C > item the list is ["B",
            // "C"].
            get
            {
                List<string> path = new List<string>();

                SharedFileItem parent = Parent;

                while (parent != null && !(parent.File is SharedFolderItem))
                {
                    path.Insert(0, parent.File.Title);

                    parent = parent.Parent;
                }

                // A new list is built on each read, so callers may add to it without changing
                // anything else.
                return path;

            }
        }
        /// <summary>
        /// gets or sets the upper parent item, item without any parent is root item
        /// </summary>

        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public SharedFileItem Root
        {
            // Returns this item when it has no Parent.
            get
            {
                SharedFileItem item =  this;
                while (item.Parent != null)
                {
                    item =  item.Parent;
                }

                return item;
            }
        }
        /// <summary>
        /// get bucket + folderpath, not included the last(file item)
        /// </summary>
        /// <returns></returns>
        /// 
        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public string Path => string.Join("/", PathItems);

        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public string PathWithTitle
        {
            // Adds a "/" only when Path is not empty, so B > C > file.txt gives "B/C/file.txt" and
            // an item with no path gives just "file.txt".
            get
            {
                string parent = Path;
                return (String.IsNullOrEmpty(parent) ? "" : $"{Path}/") + FileTitle;
            }
        }

        [DoNotNotify]
        [PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
        public string DownloadPathWithTitle
        {
            get
            {
                // Adds this item's title to the end of the list, then drops the first element;
                // ["B", "C"] plus "file.txt" gives "C/file.txt". When PathItems is empty the only
                // element is the title, so the result is "".
                var dirs = PathItems;
                dirs.Add(FileTitle);

                return string.Join("/", dirs.Skip(1));
            }
        }

        /// <summary>
        /// The copy is shallow: it shares File, User, Parent, GroupItems and the PreviewImage that
        /// was built for the original item.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

}
