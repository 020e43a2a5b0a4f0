/*
 * Carries a copy or move request as settable properties, the items to transfer as storage items
 * and shared file items, plus a destination folder and names, with no logic of its own.
 */
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System.Collections.Generic;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    public class CopyMoveFileActivityItem : FileActivityItem
    {
        public bool IsSameStorage { get; set; }
        public bool IsMove { get; set; }

        /// <summary>
        /// Both lists have no initializer, so they stay null until assigned.
        /// </summary>
        public List<StorageItem> Files { get; set; }
        public List<SharedFileItem> SharedFiles { get; set; }

        public FolderItem DestinationFolder { get; set; }
        public List<string> DestinationNames { get; set; }
    }
}
