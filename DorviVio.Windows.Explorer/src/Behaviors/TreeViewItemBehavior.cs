/*
 * Attached properties for tree view items. IsContextMenuOpened is a plain bool flag with no
 * behavior of its own. IsBringIntoViewWhenSelected, when set to true, subscribes the item to its
 * own Selected event so that a newly selected item is scrolled into view; setting it back to false
 * unsubscribes.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public static class TreeViewItemBehavior
    {
        public static readonly DependencyProperty IsContextMenuOpenedProperty =
                DependencyProperty.RegisterAttached
                ("IsContextMenuOpened",                                  // *attached* property
                 typeof(bool),                              // registered as a bool
                 typeof(TreeViewItemBehavior), // owned by TreeViewItemBehavior
                 new PropertyMetadata(false));              // default value false

        public static bool GetIsContextMenuOpened(DependencyObject treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsContextMenuOpenedProperty);
        }
        public static void SetIsContextMenuOpened(DependencyObject treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsContextMenuOpenedProperty, value);
        }

        public static readonly DependencyProperty IsBringIntoViewWhenSelectedProperty =
    DependencyProperty.RegisterAttached("IsBringIntoViewWhenSelected", typeof(bool), typeof(TreeViewItemBehavior),
                                        new UIPropertyMetadata(false, OnIsBringIntoViewWhenSelectedChanged));

        public static bool GetIsBringIntoViewWhenSelected(DependencyObject treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsBringIntoViewWhenSelectedProperty);
        }

        public static void SetIsBringIntoViewWhenSelected(DependencyObject treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBringIntoViewWhenSelectedProperty, value);
        }

        /// <summary>
        /// Only TreeViewItem targets are affected. On any other element, or for a non-bool value,
        /// the property value is stored but no handler is attached.
        /// </summary>
        static void OnIsBringIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = depObj as TreeViewItem;
            if (item == null)
                return;

            if (!(e.NewValue is bool))
                return;

            // The change callback runs only when the effective value changes, so setting true
            // repeatedly does not add the handler twice.
            if ((bool)e.NewValue)
                item.Selected += OnTreeViewItemSelected;
            else
                item.Selected -= OnTreeViewItemSelected;
        }

        static void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            // Selected bubbles, so selecting a nested child also reaches the handlers of ancestor
            // items that set this property. Using OriginalSource scrolls the item that was
            // actually selected, not the ancestor that received the event.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
                item.BringIntoView();
        }
    }
}
