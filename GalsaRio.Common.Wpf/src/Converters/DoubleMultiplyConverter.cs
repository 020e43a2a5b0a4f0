/*
 * Scales numbers for bindings: the result is Multiplier times the bound value when it is a double,
 * times the parameter. The parameter may be a double or a string that parses as one. Inputs that
 * are not doubles, or that do not parse, are skipped rather than treated as zero.
 */
using System;
using System.Windows.Data;

namespace GalsaRio.Common.Wpf.Converters
{
    public class DoubleMultiplyConverter : IValueConverter
    {
        public double Multiplier { get; set; }

        public DoubleMultiplyConverter() : base()
        {
            // Defaulted to 1 so that, without a setting in XAML, the result is just value times
            // parameter.
            Multiplier = 1;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double res = Multiplier;
            // A value that is not a double is skipped, so the result is then Multiplier times the
            // parameter alone.
            if (value is double)
            {
                res *= ((double)value);
            }
            if (parameter is double)
            {
                res *= ((double)parameter);
            }
            else
            {
                double num;
                // Parsed with the current thread culture. Example: Multiplier 1, value 4,
                // parameter "0.5" gives 2.
                if (double.TryParse(parameter?.ToString() ?? string.Empty, out num))
                {
                    res *= num;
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
