// Stand-in for gong-wpf-dragdrop (GongSolutions.WPF.DragDrop; not served): its Utilities namespace,
// which the code imports but calls nothing of; its visual-tree helper class holds the walks up the
// tree that DragDrop uses to find what is under the pointer.
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
        /// <summary>The parent in the visual tree, or in the logical tree for text elements such as a Run.</summary>
        internal static DependencyObject GetParentObject(this DependencyObject element)
        {
            if (element is Visual)
            {
                return VisualTreeHelper.GetParent(element);
            }

            return (element as FrameworkContentElement)?.Parent;
        }

        /// <summary>The element itself or its nearest ancestor of type T, or null.</summary>
        internal static T GetVisualAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject d = element; d != null; d = d.GetParentObject())
            {
                if (d is T found)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
