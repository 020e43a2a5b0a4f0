/*
 * Adds numbers for bindings: the result is IncrementValue plus the bound value when it is a
 * double, plus the parameter. The parameter may be a double or any object whose ToString parses as
 * a double. Anything else is skipped, so the result always comes back as a boxed double.
 */
using System;
using System.Windows.Data;

namespace GalsaRio.Common.Wpf.Converters
{
    public class DoubleIncrementConverter : IValueConverter
    {
        /// <summary>
        /// Base offset; defaults to 0.
        /// </summary>
        public double IncrementValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double res = IncrementValue;
            // Only a boxed double counts; an int or string bound value is ignored and contributes
            // nothing.
            if (value is double)
            {
                res += ((double)value);
            }
            if (parameter is double)
            {
                res += ((double)parameter);
            }
            else
            {
                double num;
                // double.TryParse without a format provider uses the current thread culture, not
                // the culture argument. Example: IncrementValue 2, value 10.5, parameter "3" gives
                // 15.5.
                if (double.TryParse(parameter?.ToString() ?? string.Empty, out num))
                {
                    res += num;
                }
            }
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
