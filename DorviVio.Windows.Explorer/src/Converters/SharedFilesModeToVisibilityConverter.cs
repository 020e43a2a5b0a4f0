/*
 * Visibility converter for a shared files mode: it shows the element when the bound mode equals
 * the binding parameter, or PositiveValue when the parameter is not a mode, and Negative inverts
 * the result. An Offline mode collapses the element even when Negative is set.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Data;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;

namespace DorviVio.Windows.Explorer.Converters;

public class SharedFilesModeToVisibilityConverter : IValueConverter
{
    public SharedFilesMode PositiveValue { get; set; }
    public bool Negative { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        Visibility result = Visibility.Collapsed;

        if ((value is SharedFilesMode currentMode ? currentMode : 0) != SharedFilesMode.Offline)
        {
            if (parameter is SharedFilesMode mode)
            {
                // The direct casts here and below throw if the bound value is not a
                // SharedFilesMode.
                result = (SharedFilesMode)value == mode ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                result = (SharedFilesMode)value == PositiveValue ? Visibility.Visible : Visibility.Collapsed;
            }

            // Inversion runs only in the non-Offline branch: a mode that differs from the target
            // first gives Collapsed, then Visible when Negative is true.
            if (Negative)
            {
                result = result == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        else
        {
            result = Visibility.Collapsed;
        }

        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
