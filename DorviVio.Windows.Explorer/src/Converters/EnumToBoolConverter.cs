using System;
using System.Globalization;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Converters
{
    /// <summary>
    /// Converts the enum to a bool.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        /// <summary>
        /// This method is executed when the source is updated.
        /// It is used for conversion.  It returns true if the
        /// values match, and false otherwise.
        /// </summary>
        /// <param name="value">Specifies the source value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value for the target.</returns>
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            // If the two values match, return a true boolean value.
            if ((int)value == (int)parameter)
            {
                // Both casts unbox to int, so value and parameter must be boxed ints or int-based
                // enums. A string parameter, which plain XAML supplies, or a null value throws
                // instead of returning false.
                return true;
            }

            // By default, return a false boolean.
            return false;
        }

        /// <summary>
        /// Returns the converter parameter.
        /// It is used for two-way data binding.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType">The type of the binding source property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            // The value is ignored, so a false coming from the target also writes the parameter
            // back to the source.
            return parameter;
        }
    }
}
