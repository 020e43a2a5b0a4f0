/*
 * Maps the bool result of BoolsConditionalConverter to Visibility, with true becoming Visible and
 * false becoming Collapsed, so a hidden element takes no layout space.
 */
using System.Windows;

namespace GalsaRio.Common.Wpf.Converters
{
    public class BoolsConditionalToVisibilityConverter : BoolsConditionalConverter
    {
        public override object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Mode, IsNegative and the parameter override all behave as in the base class before
            // the cast.
            return (bool)base.Convert(values, targetType, parameter, culture) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
