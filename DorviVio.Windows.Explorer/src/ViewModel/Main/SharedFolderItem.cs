/*
 * Represents a shared folder or file-request node in the explorer tree, extending FolderItem with
 * share details and nested collections of shared files and subfolders. The type given to the
 * constructor is fixed there. That type drives both the icon, which GetIcon builds from a font
 * style in the application's resources, and the IsSharedUserFolder override.
 */
using DorviVio.Windows.Explorer.ViewModel.CreateFileRequest;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class SharedFolderItem : FolderItem
    {
        /// <summary>
        /// Set only in the constructor, so the icon chosen there and IsSharedUserFolder stay
        /// consistent with it.
        /// </summary>
        public SharedFolderItemType Type { get; private set; }
        public bool IsExternal { get; set; } = false;
        public string ShareId { get; set; }
        public UserItem Recipient { get; set; }
        public FileRequestOptionsItem Options { get; set; }
        public ObservableCollection<SharedFileItem> SharedFiles { get; set; } = new ObservableCollection<SharedFileItem>();
        public ObservableCollection<SharedFolderItem> SharedFolders { get; set; } = new ObservableCollection<SharedFolderItem>();
        public int RequestId { get; set; } = 0;

        /// <summary>
        /// The type also picks the folder's glyph (see GetIcon).
        /// </summary>
        public SharedFolderItem(string title, SharedFolderItemType type) : base(title)
        {
            Type = type;
            Icon = GetIcon(type);
        }

        public override bool IsSharedUserFolder
        {
            get
            {
                // FileRequestUser gets the same glyph in GetIcon but does not count as a shared
                // user folder here.
                return Type == SharedFolderItemType.SharedInOutUser;
            }
        }

        private static Style sFontDorviVioStyle
        {
            // Read anew on each call. It needs a running WPF Application and yields null when the
            // resource is missing or is not a Style.
            get { return Application.Current.Resources["FontDorviVio"] as Style; }
        }


        public static IconInfo GetIcon(SharedFolderItemType type)
        {
            var icon = new IconInfo
            {
                Style = sFontDorviVioStyle
            };
            switch (type)
            {
                case SharedFolderItemType.SharedInOutUser: icon.Code = '\uf007'; break; //USER
                case SharedFolderItemType.FileRequest: icon.Code = '\uf115'; break; //REQUEST
                case SharedFolderItemType.FileRequestUser: icon.Code = '\uf007'; break; //USER
                // Any type not listed above falls back to this glyph.
                default: icon.Code = '\uf114'; break; //SHARED_FOLDER
            }
            return icon;
        }
    }
}
