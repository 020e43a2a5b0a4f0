/*
 * Plain classes that each pair an IconInfo with a key, such as file extensions with an editor, a
 * root item type, a file activity action or an overlay status.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Messages;
using PostSharp.Patterns.Model;
using System;
using System.Windows;
using System.Windows.Markup;

namespace DorviVio.Windows.FileActivity.ViewModel
{
    public class FileTypeIconInfo
    {
        /// <summary>
        /// One entry can cover several extensions, which then share the same icon and editor.
        /// </summary>
        public string[] Extensions { get; set; }
        public IconInfo Icon { get; set; }
        public FileTypeEditor Editor { get; set; }
    }

    public class RootItemTypeIconInfo
    {
        /// <summary>
        /// Nullable, so an entry may carry no root item type.
        /// </summary>
        public Main.RootItemType? Type { get; set; }
        public IconInfo Icon { get; set; }
    }

    public class FileActivityActionIconInfo
    {
        public FileActivityAction Action { get; set; }
        public IconInfo Icon { get; set; }
    }

    public class OverlayIconInfo
    {
        public OverlayStatus Overlay { get; set; }
        public IconInfo Icon { get; set; }
    }
}
