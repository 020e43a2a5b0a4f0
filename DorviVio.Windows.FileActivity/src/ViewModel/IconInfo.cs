/*
 * A XAML markup extension that describes a glyph icon by character code, color and style,
 * returning itself from ProvideValue so the markup yields the configured object.
 */
using PostSharp.Patterns.Model;
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace DorviVio.Windows.FileActivity.ViewModel
{
    public class IconInfo : MarkupExtension
    {
        /// <summary>
        /// Looked up again on every read; the as-cast gives null when the resource isn't a Style.
        /// </summary>
        private static Style sFontAwesomeStyle => Application.Current.Resources["FontAwesome"] as Style;

        public IconInfo()
        {
            // Defaults: character 0, black, and the resource style at construction time.
            Code = (char)0;
            Color = Colors.Black;
            Style = sFontAwesomeStyle;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public char Code { get; set; }
        public Color Color { get; set; }
        public Style Style { get; set; }
    }

}
