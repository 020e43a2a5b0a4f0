/*
 * Bundles an action to run on a file activity item with its description and icon.
 */
using System;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    public class CustomActionItem
    {
        public Action<FileActivityItem> Action { get; set; }
        public string Description { get; set; }
        public IconInfo Icon { get; set; }
    }
}
