/*
 * Wraps a checked-out file record and its storage item for display in a quick-access list. Title,
 * drive, location, dates and size are read live from the record. The icon and file type name are
 * looked up asynchronously by file name when the object is built, so they are filled in some time
 * after construction.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using System.Threading.Tasks;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.Common;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class CheckedOutItemEx : INotifyPropertyChanged, INotifyChildPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool _isSelected = false;
        public bool IsSelected
        {
            get => _isSelected; set => _isSelected = value;
        }

        string _fileType;
        /// <summary>
        /// All record-derived properties use null-conditional access, so they yield null when no
        /// record is set.
        /// </summary>
        public string Title => CheckedOutItem?.Name;

        public string Drive => CheckedOutItem?.DriveInfo?.Name;

        public string Location => CheckedOutItem?.Location;

        public DateTime? Modified => CheckedOutItem?.ModifiedAt;

        public DateTime? CheckedOutAt => CheckedOutItem?.CheckedOutAt;

        public string FileType
        {
            get => _fileType;
            set => _fileType = value;
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public long Size => CheckedOutItem?.Size ?? 0;

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual string HrSize
        {
            get
            {
                // With no record, the null string fails to parse and gives 0; a Size of 2048
                // round-trips to 2048 before formatting.
                var dsize = long.TryParse(CheckedOutItem?.Size.ToString(), out var size) ? size : 0;
                return FSUtil.FormatSize(dsize);
            }
        }

        CheckedOutUserFileInfo _item;

        public CheckedOutUserFileInfo CheckedOutItem { get => _item; set => _item = value; }

        public StorageItem StorageItem { get => _storageItem; set => _storageItem = value; }

        public IconInfo Icon { get => _icon; set => _icon = value; }

        IconInfo _icon;





        public CheckedOutItemEx(CheckedOutUserFileInfo item, StorageItem storageItem)
        {

            CheckedOutItem = item;
            StorageItem = storageItem;
            // Not awaited, so Icon and FileType stay null until the lookups finish; CheckedOutItem
            // must be set first because both lookups read Title.
            UpdateFileResources();
        }

        protected virtual async Task UpdateFileResources()
        {
            // The icon lookup completes before the type-name lookup starts, and both are keyed
            // only on the file name.
            Icon = await FileItem.GetFileIcon(Title);
            FileType = await FileItem.GetFileTypeName(Title);
        }

        StorageItem _storageItem;
    }



}
