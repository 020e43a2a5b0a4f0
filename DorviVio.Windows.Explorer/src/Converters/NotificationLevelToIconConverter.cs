/*
 * Maps a NotificationLevel to either a glyph character or a brush, so one converter can drive both
 * an icon's text and its colour. The converter parameter only acts as a switch: when it is null,
 * Convert returns a char read from the application resources, and when it is anything else it
 * returns a brush. Error, Warning and Info each get their own result, and every other level falls
 * through to the debug glyph or a gray brush.
 */
using DorviVio.Windows.Common.Messages;
using PostSharp.Patterns.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DorviVio.Windows.Explorer.Converters
{
    public class NotificationLevelToIconConverter : IValueConverter
    {
        #region Declarations
        // Statics
        [Computed]
        private static char sFAIconError => (char)Application.Current.Resources["FAIconError"];

        [Computed]
        private static char sFAIconWarning => (char)Application.Current.Resources["FAIconWarning"];

        [Computed]
        private static char sFAIconInfo => (char)Application.Current.Resources["FAIconInfo"];

        [Computed]
        private static char sFAIconDebug => (char)Application.Current.Resources["FAIconDebug"];

        [Computed]
        private static Brush sFileActivityFailed => (Brush)Application.Current.Resources["FileActivityFailed"];

        [Computed]
        private static Brush sFileActivityProcessing => (Brush)Application.Current.Resources["FileActivityProcessing"];
        #endregion
        
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a parameter an icon is returned, otherwise a brush for the notification level
            NotificationLevel level = (NotificationLevel)value;

            // Any non-null parameter selects the brush branch, whatever its value; for example, a
            // parameter of "x" with Warning returns the FileActivityProcessing brush.
            if (parameter is null)
            {
                // Icon
                if (level == NotificationLevel.Error)
                    return sFAIconError;
                if (level == NotificationLevel.Warning)
                    return sFAIconWarning;
                if (level == NotificationLevel.Info)
                    return sFAIconInfo;
                
                return sFAIconDebug;
            }

            if (level == NotificationLevel.Error)
                return sFileActivityFailed;
            if (level == NotificationLevel.Warning)
                return sFileActivityProcessing;
            // Info and the fallback build a new SolidColorBrush on each call instead of taking one
            // from the application resources.
            if (level == NotificationLevel.Info)
                return new SolidColorBrush(Colors.Black);

            return new SolidColorBrush(Colors.Gray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
