/*
 * Chains value converters declared as XAML content into one converter. Convert feeds each
 * converter's output into the next in collection order. ConvertBack runs the same converters in
 * reverse order. Every step receives the same targetType, parameter and culture.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace GalsaRio.Common.Wpf.Converters
{
    /// <summary>
    /// These attributes let converters be written directly as child elements in XAML; they are
    /// added to Converters.
    /// </summary>
    [ContentProperty("Converters")]
    [ContentWrapper(typeof(ValueConverterCollection))]
    public class ConvertersChain : IValueConverter
    {
        private readonly ValueConverterCollection _converters = new ValueConverterCollection();
        /// <summary>
        /// Exposes a collection that is created once and never replaced, so XAML and code add to it
        /// rather than assign it.
        /// </summary>
        public ValueConverterCollection Converters => _converters;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With an empty collection the input value is returned unchanged.
            return Converters.Aggregate<IValueConverter, object>(value, (current, converter) => 
                converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Reversed so that the last forward converter is undone first; for A then B,
            // ConvertBack applies B.ConvertBack and then A.ConvertBack.
            return Converters.Reverse().Aggregate<IValueConverter, object>(value, (current, converter) => 
                converter.ConvertBack(current, targetType, parameter, culture));
        }
    }

    public sealed class ValueConverterCollection : Collection<IValueConverter>
    {
    }
}
