/*
 * Lets a tree view item become selected when the left mouse button is released over it. Setting
 * the MethodName attached property on a TreeViewItem creates an instance tied to that item. The
 * instance hooks the mouse-up handler on Loaded and removes it on Unloaded. The string value
 * itself is never read; only its change triggers the hook-up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public class TreeViewItemSingleClickBehavior
    {
        private TreeViewItem treeViewItem;
        public TreeViewItemSingleClickBehavior(TreeViewItem treeViewItem)
        {
            this.treeViewItem = treeViewItem;

            treeViewItem.Loaded += (s, e) =>
            {
                // The handler is added on every Loaded and removed on every Unloaded, so
                // subscriptions stay paired as the item enters and leaves the visual tree.
                treeViewItem.MouseLeftButtonUp += TreeViewItem_MouseLeftButtonUp;
            };

            treeViewItem.Unloaded += (s, e) =>
            {
                treeViewItem.MouseLeftButtonUp -= TreeViewItem_MouseLeftButtonUp;
            };
        }

        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.RegisterAttached("MethodName",
                                                typeof(string),
                                                typeof(TreeViewItemSingleClickBehavior),
                                                new FrameworkPropertyMetadata(OnMethodNameChanged));

        public static string GetMethodName(DependencyObject dataGrid)
        {
            return (string)dataGrid.GetValue(MethodNameProperty);
        }

        public static void SetMethodName(DependencyObject dataGrid, string value)
        {
            dataGrid.SetValue(MethodNameProperty, value);
        }

        private void TreeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!treeViewItem.IsSelected)
            {
                treeViewItem.IsSelected = true;
            }
        }

        private static void OnMethodNameChanged(DependencyObject obj,
                                                DependencyPropertyChangedEventArgs e)
        {
            if (obj is TreeViewItem treeViewItem)
            {
                // The new instance is not stored anywhere. It stays reachable through the handlers
                // it attaches to the item's events.
                new TreeViewItemSingleClickBehavior(treeViewItem);
            }

        }
    }
}
