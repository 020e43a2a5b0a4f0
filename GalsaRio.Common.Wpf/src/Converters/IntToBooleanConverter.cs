#region Code description
/* 
Description: Converter for converting an integer to boolean.
*/
#endregion

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace GalsaRio.Common.Wpf.Converters
{
    /// <summary>
    /// Maps an integer to a bool by one of three tests chosen by Mode, and IsNegative inverts the
    /// result. ProvideValue returns the instance, so XAML can use it inline.
    /// </summary>
    [ValueConversion(typeof(int), typeof(bool))]
    public class IntToBooleanConverter : MarkupExtension, IValueConverter
    {
        public IntToBooleanConverterMode Mode { get; set; } = IntToBooleanConverterMode.Bigger;
        /// <summary>
        /// ByValue uses this when no usable ConverterParameter is given; MinValue plays the same
        /// role for ByMinValue.
        /// </summary>
        public int PositiveValue { get; set; }
        public int MinValue { get; set; }

        public bool IsNegative { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt32 turns null into 0 and rounds doubles, but it throws on a non-numeric
            // string.
            var num = System.Convert.ToInt32(value);

            if (Mode == IntToBooleanConverterMode.Bigger)
            {
                return IsNegative ? (num <= 0) : (num > 0);
            }
            else if (Mode == IntToBooleanConverterMode.ByValue)
            {
                int posVal = PositiveValue;

                if (parameter != null)
                {
                    try
                    {
                        // A parameter that cannot be converted is ignored and PositiveValue stays
                        // in effect. With parameter "7" and value 7, the result is true.
                        posVal = System.Convert.ToInt32(parameter);
                    }
                    catch { }
                }                

                return IsNegative ? (num != posVal) : (num == posVal);
            }
            else if (Mode == IntToBooleanConverterMode.ByMinValue)
            {
                int minVal = MinValue;

                if (parameter != null)
                {
                    try
                    {
                        minVal = System.Convert.ToInt32(parameter);
                    }
                    catch { }
                }

                // The test is strictly greater: value 5 with minimum 5 gives false, or true when
                // IsNegative is set.
                return IsNegative ? num <= minVal : num > minVal;
            }

            // Any other mode returns IsNegative unchanged, whatever the value.
            return IsNegative;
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
