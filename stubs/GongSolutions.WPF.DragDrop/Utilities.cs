// Stand-in for gong-wpf-dragdrop (GongSolutions.WPF.DragDrop; not served): its Utilities namespace,
// which the code imports but calls nothing of; its visual-tree helper class, empty.
namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
    }
}
