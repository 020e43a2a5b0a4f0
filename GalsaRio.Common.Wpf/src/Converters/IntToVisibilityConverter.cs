#region Code description
/* 
Description: Converter for converting an integer to visibility.
     
Source: https://stackoverflow.com/a/26721028
*/
#endregion

using GalsaRio.PostSharp;
using GalsaRio.Log;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace GalsaRio.Common.Wpf.Converters
{
    /// <summary>
    /// Works like IntToBooleanConverter but yields Visible or Collapsed, and it accepts any
    /// integral type, enums, chars and numeric strings. Collapsed also removes the element from
    /// layout.
    /// </summary>
    [ValueConversion(typeof(int), typeof(bool))]
    public class IntToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public IntToBooleanConverterMode Mode { get; set; } = IntToBooleanConverterMode.Bigger;
        public int PositiveValue { get; set; }

        public bool IsNegative { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            long val = 0;

            // Integral types, enums and char go through Convert.ToInt64, which throws
            // OverflowException for a ulong above long.MaxValue.
            if (value is int || value is short || value is long || value is nint
                || value is uint || value is ushort || value is ulong || value is nuint
                || value is Enum || value is char || value is byte)
            {
                val = System.Convert.ToInt64(value);
            }
            else
            {
                // Everything else is parsed from its text. Null, "abc" and "3.5" all fail the
                // parse and count as 0, while "12" gives 12.
                _ = long.TryParse(value?.ToString() ?? "", out val);
            }

            if (Mode == IntToBooleanConverterMode.Bigger)
            {
                return (IsNegative ? val <= 0 : val > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (Mode == IntToBooleanConverterMode.IncludeZero)
            {
                // IncludeZero treats 0 as shown. With IsNegative it shows values up to and
                // including 0, so 0 is visible in both settings.
                return (IsNegative ? val <= 0 : val >= 0) ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (Mode == IntToBooleanConverterMode.ByValue)
            {
                long posVal = PositiveValue;

                if (parameter != null)
                {
                    try
                    {
                        // An unconvertible parameter is ignored and PositiveValue stays in use.
                        posVal = System.Convert.ToInt64(parameter);
                    }
                    catch { }
                }

                return (IsNegative ? (val != posVal) : (val == posVal)) ? Visibility.Visible : Visibility.Collapsed;
            }

            // Modes not handled here, such as ByMinValue, give Visible only when IsNegative is
            // set.
            return IsNegative ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
