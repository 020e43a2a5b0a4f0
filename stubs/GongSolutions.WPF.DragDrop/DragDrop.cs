// Stand-in for gong-wpf-dragdrop (GongSolutions.WPF.DragDrop; not served), in the form the code uses:
// IDropTarget over a DropInfo class, the DragInfo of the drag, the drop-target adorner types, and
// the DragDrop attached properties. IsDropTarget hooks the element's WPF drag events, fills DropInfo
// (the data, the collection and item under the pointer, the cell of a grid row) and calls the drop
// handler DropHandler names; IsDragSource starts a WPF drag of the selected items. The adorner
// kind and label the handler picks are kept, not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop.Utilities;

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

        /// <summary>What is dragged: the item, or a list of the items when several are.</summary>
        internal object Data { get; set; }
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

    /// <summary>The attached properties that make an element a drag source or a drop target.</summary>
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

        /// <summary>The format the dragged items travel under inside this process.</summary>
        private static readonly string DataFormat = typeof(DragInfo).FullName;

        private static UIElement mouseDownElement;
        private static Point mouseDownPosition;
        private static object mouseDownItem;

        /// <summary>The drag this process started, while it is under way (WPF's DoDragDrop returns when it ends).</summary>
        private static DragInfo currentDrag;

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        #region Drag source

        /// <summary>The XAML sets it to True, once per element.</summary>
        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown += Source_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove += Source_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp += Source_PreviewMouseLeftButtonUp;
        }

        private static void Source_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            var hit = e.OriginalSource as DependencyObject;
            mouseDownElement = null;
            // A press on a scroll bar or in an edit box (a rename) is not the start of a drag.
            if (hit == null || hit.GetVisualAncestor<ScrollBar>() != null || hit.GetVisualAncestor<TextBoxBase>() != null)
            {
                return;
            }

            mouseDownItem = ItemUnder(element, hit, out ItemsControl owner, out _);
            if (owner != null && mouseDownItem != null)
            {
                mouseDownElement = element;
                mouseDownPosition = e.GetPosition(element);
            }
        }

        private static void Source_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseDownElement = null;
        }

        private static void Source_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (mouseDownElement != element || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point position = e.GetPosition(element);
            if (Math.Abs(position.X - mouseDownPosition.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(position.Y - mouseDownPosition.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            mouseDownElement = null;
            object data = DraggedData(element, mouseDownItem);
            currentDrag = new DragInfo { Data = data };
            try
            {
                System.Windows.DragDrop.DoDragDrop(element, new DataObject(DataFormat, data), DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                currentDrag = null;
            }
        }

        /// <summary>
        /// The selected items when the pressed item is one of them, else the pressed item: one item
        /// as itself, several as a List of their nearest common type (List&lt;FileItem&gt;,
        /// List&lt;StorageItem&gt;, ...).
        /// </summary>
        private static object DraggedData(UIElement element, object pressedItem)
        {
            List<object> items = null;
            if (element is MultiSelector grid)
            {
                items = grid.SelectedItems.Cast<object>().ToList();
            }
            else if (element is ListBox list)
            {
                items = list.SelectedItems.Cast<object>().ToList();
            }

            if (items == null || !items.Contains(pressedItem))
            {
                items = new List<object> { pressedItem };
            }

            if (items.Count == 1)
            {
                return items[0];
            }

            Type common = items[0].GetType();
            while (!items.All(common.IsInstanceOfType))
            {
                common = common.BaseType;
            }

            var typed = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(common));
            items.ForEach(i => typed.Add(i));
            return typed;
        }

        #endregion

        #region Drop target

        /// <summary>The XAML sets it to True, once per element.</summary>
        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = true;
            element.DragEnter += Target_Drag;
            element.DragOver += Target_Drag;
            element.Drop += Target_Drag;
        }

        private static void Target_Drag(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            IDropTarget handler = GetDropHandler(element);
            if (handler == null)
            {
                return;
            }

            // The handler's DragOver gives the effect and target name the pointer shows; a drop then
            // goes to its Drop with them.
            DropInfo dropInfo = CreateDropInfo(element, e);
            handler.DragOver(dropInfo);
            if (e.RoutedEvent == UIElement.DropEvent)
            {
                handler.Drop(dropInfo);
            }

            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        /// <summary>
        /// The dragged items of a drag this process started, else WPF's data object (files from
        /// Explorer, mail attachments); the item under the pointer and the collection that holds it
        /// (the element's own when the pointer is over no item); the grid cell under the pointer and
        /// its column's place.
        /// </summary>
        private static DropInfo CreateDropInfo(UIElement element, DragEventArgs e)
        {
            object data = currentDrag != null ? currentDrag.Data : e.Data;
            var dropInfo = new DropInfo(data, currentDrag);
            var hit = element.InputHitTest(e.GetPosition(element)) as DependencyObject;
            object item = ItemUnder(element, hit, out ItemsControl owner, out DataGridCell cell);
            if (owner != null)
            {
                dropInfo.TargetItem = item;
                dropInfo.TargetCollection = CollectionOf(owner);
            }
            else if (element is ItemsControl itemsControl)
            {
                dropInfo.TargetCollection = CollectionOf(itemsControl);
            }

            if (cell != null)
            {
                dropInfo.VisualTargetCellItem = cell;
                dropInfo.InsertCellIndex = cell.Column?.DisplayIndex ?? 0;
            }

            return dropInfo;
        }

        #endregion

        /// <summary>
        /// Walks up from the element hit to the item container of the element's items (a row, a
        /// list item, a tree node at any depth): its item, and the items control that holds it.
        /// Containers of controls that are no item themselves (a row's cells, a grid's column
        /// headers) are passed over; the first grid cell passed is given back.
        /// </summary>
        private static object ItemUnder(UIElement element, DependencyObject hit, out ItemsControl owner, out DataGridCell cell)
        {
            owner = null;
            cell = null;
            for (DependencyObject d = hit; d != null && d != element; d = d.GetParentObject())
            {
                if (cell == null && d is DataGridCell dataGridCell)
                {
                    cell = dataGridCell;
                }

                ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(d);
                if (parent != null && (parent == element || ItemsControl.ItemsControlFromItemContainer(parent) != null))
                {
                    owner = parent;
                    object item = parent.ItemContainerGenerator.ItemFromContainer(d);
                    return item == DependencyProperty.UnsetValue ? (d as FrameworkElement)?.DataContext : item;
                }
            }

            return null;
        }

        /// <summary>The collection an items control shows: the source of a collection view, else its ItemsSource or Items.</summary>
        private static IEnumerable CollectionOf(ItemsControl itemsControl)
        {
            if (itemsControl.ItemsSource is ICollectionView view)
            {
                return view.SourceCollection;
            }

            return itemsControl.ItemsSource ?? itemsControl.Items;
        }
    }
}
