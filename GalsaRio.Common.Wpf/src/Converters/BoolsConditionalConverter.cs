/*
 * Folds several bound values into one bool for a multi-binding. The mode comes from the converter
 * parameter when that is a BoolsConditionalConverterMode, otherwise from Mode. And requires every
 * value to convert to true, and Or requires at least one. Unset binding values count as false. The
 * result is negated only in And mode when IsNegative is set. Subclasses reuse Convert and map its
 * bool.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GalsaRio.Common.Wpf.Converters
{
    public enum BoolsConditionalConverterMode
    {
        And,
        Or
    }

    public class BoolsConditionalConverter : IMultiValueConverter
    {
        /// <summary>
        /// Default mode when the converter parameter does not carry a
        /// BoolsConditionalConverterMode; the enum default is And.
        /// </summary>
        public BoolsConditionalConverterMode Mode { get; set; }
        /// <summary>
        /// Inverts the final result, but only when the effective mode is And.
        /// </summary>
        public bool IsNegative { get; set; }

        public virtual object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isConditionMet = false;

            BoolsConditionalConverterMode mode = parameter is BoolsConditionalConverterMode ? (BoolsConditionalConverterMode)parameter : Mode;

            if (mode == BoolsConditionalConverterMode.And)
            {
                // Starts as true only for a non-empty array, so an And over zero values yields
                // false rather than the vacuous true.
                isConditionMet = values != null && values.Length > 0;
                foreach (var value in values)
                {
                    // An unset value counts as false, so in And mode any unbound source makes the
                    // whole result false.
                    isConditionMet &= value != DependencyProperty.UnsetValue ? System.Convert.ToBoolean(value) : false /*ignore unset values*/;
                }
            }
            else if (mode == BoolsConditionalConverterMode.Or)
            {
                foreach (var value in values)
                {
                    // Starts from false, so an empty array yields false; an unset value adds
                    // nothing.
                    isConditionMet |= value != DependencyProperty.UnsetValue ? System.Convert.ToBoolean(value) : false /*ignore unset values*/;
                }
            }

            // Example: And over [true, true] with IsNegative set gives false, while Or over [true]
            // with IsNegative set still gives true.
            return IsNegative && mode == BoolsConditionalConverterMode.And ? !isConditionMet : isConditionMet;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
