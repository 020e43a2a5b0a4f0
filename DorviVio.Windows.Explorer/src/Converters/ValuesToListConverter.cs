using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Converters
{
    /// <summary>
    /// Gathers the values of a MultiBinding into a List&lt;object&gt;, in their order, for the
    /// commands that take their arguments as a list (the drive commands, the icons view's cancel).
    /// </summary>
    public class ValuesToListConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new List<object>(values);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
