/*
 * One-way WPF converter that turns a file activity action into an icon object looked up in the
 * application's resources. Upload, delete and move share the down-arrow icon, save gets the
 * up-arrow icon and copy gets its own icon, while any other action yields a null character instead
 * of a resource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Preview;
using static DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem;

namespace DorviVio.Windows.Explorer.Converters
{
    public class FileActivityActionToFontAwesomeIconConverter : IValueConverter
    {
        /// <summary>
        /// Each property looks the resource up on every access rather than caching it, so
        /// conversions see the resources as they are at that moment.
        /// </summary>
        private static object sFAIconArrowDownCircle => Application.Current.Resources["FAIconArrowDownCircle"];
        private static object sFAIconArrowUpCircle => Application.Current.Resources["FAIconArrowUpCircle"];
        private static object sFAIconCopy => Application.Current.Resources["FAIconCopy"];

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Direct unboxing: a null or non-FileActivityAction value throws here instead of
            // reaching the fallback.
            var fileActivityAction = (FileActivityAction)value;
            if (fileActivityAction == FileActivityAction.Upload
                || fileActivityAction == FileActivityAction.Delete
                || fileActivityAction == FileActivityAction.Move)
            {
                return sFAIconArrowDownCircle;
            }
            else if (fileActivityAction == FileActivityAction.Save)
            {
                return sFAIconArrowUpCircle;
            }
            else if ((fileActivityAction == FileActivityAction.Copy))
            {
                return sFAIconCopy;
            }

            // The fallback is a char value, not one of the icon resources.
            return '\0';
        }

        /// <summary>
        /// Only one-way bindings are supported; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
