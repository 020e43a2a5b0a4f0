// Stand-in for gong-wpf-dragdrop (GongSolutions.WPF.DragDrop; not served): its Utilities namespace,
// the visual-tree helper by which a host finds the item under the mouse.
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
        {
            var item = d == null ? null : VisualTreeHelper.GetParent(d);
            while (item != null && !(item is T))
            {
                item = VisualTreeHelper.GetParent(item);
            }

            return item as T;
        }
    }
}
