using System.Windows;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace DorviVio.Windows.Explorer.Extensions
{
    /// <summary>
    /// FontAwesome attached properties setter/getter.
    /// </summary>
    public static class FontAwesome
    {
        // Static Members

        #region Icon

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static char GetIcon(DependencyObject obj)
        {
            // Icon is registered with Inherits, so a value set on a container flows to its
            // descendants. With nothing set anywhere up the tree, the result is '\0'.
            return (char)obj.GetValue(IconProperty);
        }

        /// <summary>
        /// Sets the icon.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetIcon(DependencyObject obj, char value)
        {
            // Because of BindsTwoWayByDefault, a binding on Icon is two-way unless a mode is
            // given.
            obj.SetValue(IconProperty, value);
        }

        #endregion

        #region IconColor

        /// <summary>
        /// Gets the icon color.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static Brush GetIconColor(DependencyObject obj)
        {
            // Defaults to SystemColors.ControlTextBrush and, like Icon, inherits down the element
            // tree and binds two-way by default.
            return (Brush)obj.GetValue(IconColorProperty);
        }

        /// <summary>
        /// Sets the icon color.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetIconColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(IconColorProperty, value);
        }

        #endregion

        // Static Fields

        #region property

        /// <summary>
        /// Icon property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.RegisterAttached("Icon",
                                                typeof(char),
                                                typeof(FontAwesome),
                                                new FrameworkPropertyMetadata('\0', FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// IconColor property.
        /// </summary>
        public static readonly DependencyProperty IconColorProperty =
            DependencyProperty.RegisterAttached("IconColor",
                                                typeof(Brush),
                                                typeof(FontAwesome),
                                                new FrameworkPropertyMetadata(SystemColors.ControlTextBrush, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #endregion
    }
}
