using System.Windows.Media;
using GalsaRio.Common.Wpf.Utils;

namespace DorviVio.Windows.Common.Wpf.Utils
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// First descendant of type T in the visual tree (depth-first, the element itself not
        /// tested), or null.
        /// </summary>
        public static T FindChildByType<T>(this Visual parent) where T : Visual
        {
            return VisualTreeUtil.FindChild<T>(parent);
        }
    }
}
