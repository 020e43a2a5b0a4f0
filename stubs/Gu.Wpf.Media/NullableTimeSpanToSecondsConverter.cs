// Stand-in for Gu.Wpf.Media.NullableTimeSpanToSecondsConverter (Gu.Wpf.Media package, not served):
// a TimeSpan? shown as its seconds, and seconds read back as a TimeSpan.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Gu.Wpf.Media
{
    public sealed class NullableTimeSpanToSecondsConverter : IValueConverter
    {
        public static readonly NullableTimeSpanToSecondsConverter Default = new NullableTimeSpanToSecondsConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan timeSpan ? timeSpan.TotalSeconds : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double seconds ? TimeSpan.FromSeconds(seconds) : (TimeSpan?)null;
        }
    }
}
