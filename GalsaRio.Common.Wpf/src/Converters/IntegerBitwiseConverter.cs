/*
 * Combines bound integer values bitwise into one ulong for a multi-binding. It reuses
 * BoolsConditionalConverterMode, and the parameter overrides Mode in the same way as in
 * BoolsConditionalConverter. And starts from all bits set and Or from zero. Unset binding values
 * are replaced by each operation's neutral element, so they never change the result.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GalsaRio.Common.Wpf.Converters
{
    public class IntegerBitwiseConverter : IMultiValueConverter
    {
        public BoolsConditionalConverterMode Mode { get; set; }

        public virtual object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BoolsConditionalConverterMode mode = parameter is BoolsConditionalConverterMode ? (BoolsConditionalConverterMode)parameter : Mode;
            // Identity elements: all ones for AND and zero for OR. An And over an empty array
            // therefore returns ulong.MaxValue.
            ulong res = (mode == BoolsConditionalConverterMode.And ? ulong.MaxValue : (ulong)0);

            if (mode == BoolsConditionalConverterMode.And)
            {
                foreach (var value in values)
                {
                    // Convert.ToUInt64 throws OverflowException for a negative number. Example: 12
                    // (1100) and 10 (1010) give 8 (1000).
                    res &= (value != DependencyProperty.UnsetValue /*ignore unset values*/ ? System.Convert.ToUInt64(value) : ulong.MaxValue);
                }
            }
            else if (mode == BoolsConditionalConverterMode.Or)
            {
                foreach (var value in values)
                {
                    // Example: 12 | 10 gives 14 (1110). The result is returned as a boxed ulong
                    // whatever targetType asks for.
                    res |= (value != DependencyProperty.UnsetValue /*ignore unset values*/ ? System.Convert.ToUInt64(value) : (ulong)0);
                }
            }

            return res;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
