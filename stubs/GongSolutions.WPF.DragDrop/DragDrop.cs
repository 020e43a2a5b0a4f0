// Stand-in for gong-wpf-dragdrop (GongSolutions.WPF.DragDrop; not served), in the form the code uses:
// IDropTarget over a DropInfo class, the DragInfo of the drag, and the drop-target adorner types.
// Nothing here hooks mouse events or draws adorners; a host fills DropInfo and calls the target.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>A view model that accepts drops.</summary>
    public interface IDropTarget
    {
        void DragOver(DropInfo dropInfo);

        void Drop(DropInfo dropInfo);
    }

    /// <summary>The drag that is under way.</summary>
    public class DragInfo
    {
        /// <summary>Drops sooner than this after the drag started are taken for clicks.</summary>
        public static readonly TimeSpan MIN_DROP_INTERVAL = TimeSpan.FromMilliseconds(300);

        public DateTime StartTime { get; } = DateTime.Now;
    }

    /// <summary>Where and what is dropped; the target sets Effects, the adorner and its label.</summary>
    public class DropInfo
    {
        public DropInfo(object data, DragInfo dragInfo)
        {
            Data = data;
            DragInfo = dragInfo;
        }

        public object Data { get; }

        public DragInfo DragInfo { get; }

        public IEnumerable TargetCollection { get; set; }

        public object TargetItem { get; set; }

        public object VisualTargetCellItem { get; set; }

        public int InsertCellIndex { get; set; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }

        public string TargetName { get; set; }

        public string AdornmentLabel { get; set; }
    }

    /// <summary>The adorner kinds a target picks: highlight the target, or mark the insert position.</summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);

        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    public class DropTargetHighlightAdorner
    {
    }

    public class DropTargetInsertionAdorner
    {
    }
}
