#region Code description
/* 
Description: A converter that takes in an angle (degree value) and calculates the vertex point around a circle
*/
#endregion

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalsaRio.Common.Wpf.Converters.CircularProgressBar
{
    /// <summary>
    /// Turns an angle and a size into a point on the ellipse that fits that size, with angles
    /// measured clockwise from the top centre.
    /// </summary>
    internal class AngleToPointConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The expected values are the angle in degrees, then the width and height, which are
            // halved to radii; a missing entry counts as 0.
            double angle = values != null && values.Length > 0 ? System.Convert.ToDouble(values[0]) : 0;
            double width = values != null && values.Length > 1 ? System.Convert.ToDouble(values[1]) / 2.0 : 0;
            double height = values != null && values.Length > 2 ? System.Convert.ToDouble(values[2]) / 2.0 : 0;

            var radian = angle * Math.PI / 180.0;
            // Sine for x and negative cosine for y put 0 degrees at the top centre. Angle 90 with
            // width and height 100 gives (100, 50), the right edge.
            var xSide = Math.Sin(radian) * width + width;
            var ySide = -Math.Cos(radian) * height + height;

            return new Point(xSide, ySide);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter works one way only.
            throw new NotImplementedException();
        }
    }
}
