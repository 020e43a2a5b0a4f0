using PostSharp.Patterns.Model;
using System.Windows;
using System.Windows.Media;

namespace DorviVio.Windows.Explorer.Extensions
{
	/// <summary>
	/// FontAwesome attached properties setter/getter.
	/// </summary>
	public static class FontCustom
	{
        // Static Members

		#region Style

        [Computed]
        private static Style sFontAwesomeStyle
        {
            // This is read during static field initialization to supply the default for
            // StyleProperty and OverlayStyleProperty. Application.Current must therefore exist and
            // already hold the FontAwesome resource when FontCustom is first touched, or type
            // initialization fails on a null Application.Current. The default is captured only
            // once, so later resource changes do not reach it. A missing key or a non-Style value
            // gives a null default.
            get { return Application.Current.Resources["FontAwesome"] as Style; }
        }

		/// <summary>
		/// Gets the style.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns></returns>
		public static Style GetStyle(DependencyObject obj)
		{
			// Style is registered with Inherits, so a value set on a container applies to every
			// descendant that reads it unless that descendant overrides it. With nothing set, the
			// FontAwesome style captured when the type loaded is returned.
			return (Style)obj.GetValue(StyleProperty);
		}

		/// <summary>
		/// Sets the style.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="value">The value.</param>
		public static void SetStyle(DependencyObject obj, Style value)
		{
			// Every FontCustom property has BindsTwoWayByDefault, so bindings on them are two-way
			// unless a mode is given.
			obj.SetValue(StyleProperty, value);
		}

		#endregion

		#region Icon

		/// <summary>
		/// Gets the icon.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns></returns>
		public static char GetIcon(DependencyObject obj)
		{
			// Returns '\0' when Icon is set neither on the element nor on any ancestor.
			// GetOverlayText treats '\0' as no glyph.
			return (char)obj.GetValue(IconProperty);
		}

		/// <summary>
		/// Sets the icon.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="value">The value.</param>
		public static void SetIcon(DependencyObject obj, char value)
		{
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
            // Defaults to SystemColors.ControlTextBrush and inherits like the other properties.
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

        #region IconFontSize

        /// <summary>
        /// Gets the icon font size.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static double GetIconFontSize(DependencyObject obj)
        {
            // Defaults to 10.0. The property is typed double, so the unboxing here always matches
            // what WPF accepted on set.
            return (double)obj.GetValue(IconFontSizeProperty);
        }

        /// <summary>
        /// Sets the icon font size.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetIconFontSize(DependencyObject obj, double value)
        {
            obj.SetValue(IconFontSizeProperty, value);
        }

        #endregion

        #region IconMargin

        /// <summary>
        /// Gets the icon margin.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static Thickness GetIconMargin(DependencyObject obj)
        {
            // IconMargin and IconPadding both default to a Thickness of zero on all four sides.
            return (Thickness)obj.GetValue(IconMarginProperty);
        }

        /// <summary>
        /// Sets the icon margin.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetIconMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(IconMarginProperty, value);
        }

        #endregion

        #region IconPadding

        /// <summary>
        /// Gets the icon padding.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static Thickness GetIconPadding(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(IconPaddingProperty);
        }

        /// <summary>
        /// Sets the icon padding.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetIconPadding(DependencyObject obj, Thickness value)
        {
            obj.SetValue(IconPaddingProperty, value);
        }

        #endregion

        #region OverlayStyle

        /// <summary>
        /// Gets the overlay style.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static Style GetOverlayStyle(DependencyObject obj)
        {
            // Shares the FontAwesome style default with Style, read once when the type loads.
            return (Style)obj.GetValue(OverlayStyleProperty);
        }

        /// <summary>
        /// Sets the overlay style.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetOverlayStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(OverlayStyleProperty, value);
        }

        #endregion

        #region OverlayBorderStyle

        /// <summary>
        /// Gets the overlay border style
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Style GetOverlayBorderStyle(DependencyObject obj)
        {
            // Has no default, so this returns null unless a style is set on the element or an
            // ancestor.
            return (Style)obj.GetValue(OverlayBorderStyleProperty);
        }

        /// <summary>
        /// Sets the overlay border style
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetOverlayBorderStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(OverlayBorderStyleProperty, value);
        }

        #endregion

        #region OverlayIcon

        /// <summary>
        /// Gets the overlay icon.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static char GetOverlayIcon(DependencyObject obj)
        {
            // Returns '\0' when unset, which GetOverlayText reads as no glyph.
            return (char)obj.GetValue(OverlayIconProperty);
        }

        /// <summary>
        /// Sets the overlay icon.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetOverlayIcon(DependencyObject obj, char value)
        {
            obj.SetValue(OverlayIconProperty, value);
        }

        #endregion
        #region OverlayText

        /// <summary>
        /// Gets the overlay text.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static string GetOverlayText(DependencyObject obj)
        {
            // Only an unset or null OverlayText falls back to OverlayIcon. An empty string is
            // returned as it is.
            string text = (string)obj.GetValue(OverlayTextProperty);
            if(text == null)
            {
                char icon = (char)obj.GetValue(OverlayIconProperty);
                // '\0' is the OverlayIcon default and means no glyph, so in that case the result
                // stays null.
                if(icon != '\0')
                {
                    // Example: with OverlayIcon set to 'A' and no OverlayText, the result is the
                    // one-character string "A".
                    text = icon.ToString();
                }
            }
            // A binding to the attached property reads the stored value directly and does not pass
            // through this fallback.
            return text;
        }

        /// <summary>
        /// Sets the overlay text.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetOverlayText(DependencyObject obj, string value)
        {
            // Setting null brings back the OverlayIcon fallback in GetOverlayText.
            obj.SetValue(OverlayTextProperty, value);
        }

		#endregion

		#region OverlayIconColor

		/// <summary>
		/// Gets the overlay icon color.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns></returns>
		public static Brush GetOverlayIconColor(DependencyObject obj)
		{
			// Defaults to SystemColors.ControlTextBrush, independently of IconColor; setting one
			// does not change the other.
			return (Brush)obj.GetValue(OverlayIconColorProperty);
		}

		/// <summary>
		/// Sets the overlay icon color.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="value">The value.</param>
		public static void SetOverlayIconColor(DependencyObject obj, Brush value)
		{
			obj.SetValue(OverlayIconColorProperty, value);
		}

		#endregion

		#region OverlayVisibility

        /// <summary>
        /// Gets the overlay visibility.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static Visibility GetOverlayVisibility(DependencyObject obj)
        {
            // Defaults to Visibility.Hidden rather than Collapsed. Because it inherits, setting
            // Visible on a container affects every descendant that reads it.
            return (Visibility)obj.GetValue(OverlayVisibilityProperty);
        }

        /// <summary>
        /// Sets the overlay visibility.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetOverlayVisibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(OverlayVisibilityProperty, value);
        }

        #endregion

        // Static Fields

        #region property

        /// <summary>
        /// Style property.
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.RegisterAttached("Style",
												typeof(Style),
												typeof(FontCustom),
												new FrameworkPropertyMetadata(sFontAwesomeStyle, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


		/// <summary>
		/// Icon property.
		/// </summary>
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.RegisterAttached("Icon",
												typeof(char),
												typeof(FontCustom),
												new FrameworkPropertyMetadata('\0', FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// IconColor property.
        /// </summary>
        public static readonly DependencyProperty IconColorProperty =
            DependencyProperty.RegisterAttached("IconColor",
												typeof(Brush),
												typeof(FontCustom),
												new FrameworkPropertyMetadata(SystemColors.ControlTextBrush, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// IconFontSize property.
        /// </summary>
        public static readonly DependencyProperty IconFontSizeProperty =
            DependencyProperty.RegisterAttached("IconFontSize",
                                                typeof(double),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// IconMargin property.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty =
            DependencyProperty.RegisterAttached("IconMargin",
                                                typeof(Thickness),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// IconPadding property.
        /// </summary>
        public static readonly DependencyProperty IconPaddingProperty =
            DependencyProperty.RegisterAttached("IconPadding",
                                                typeof(Thickness),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// OverlayStyle property.
        /// </summary>
        public static readonly DependencyProperty OverlayStyleProperty =
            DependencyProperty.RegisterAttached("OverlayStyle",
                                                typeof(Style),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(sFontAwesomeStyle, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// OverlayBorderStyle property.
        /// </summary>
        public static readonly DependencyProperty OverlayBorderStyleProperty =
            DependencyProperty.RegisterAttached("OverlayBorderStyle",
                                                typeof(Style),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// OverlayIcon property.
        /// </summary>
        public static readonly DependencyProperty OverlayIconProperty =
            DependencyProperty.RegisterAttached("OverlayIcon",
                                                typeof(char),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata('\0', FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// OverlayText property.
        /// </summary>
        public static readonly DependencyProperty OverlayTextProperty =
            DependencyProperty.RegisterAttached("OverlayText",
                                                typeof(string),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// OverlayIconColor property.
        /// </summary>
        public static readonly DependencyProperty OverlayIconColorProperty =
            DependencyProperty.RegisterAttached("OverlayIconColor",
                                                typeof(Brush),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(SystemColors.ControlTextBrush, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// OverlayVisibility property.
        /// </summary>
        public static readonly DependencyProperty OverlayVisibilityProperty =
            DependencyProperty.RegisterAttached("OverlayVisibility",
                                                typeof(Visibility),
                                                typeof(FontCustom),
                                                new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        #endregion
    }
}
