/*
 * Two-way converter that lets several checkable controls, each bound with a NotificationState as
 * its parameter, read and write one notification setting.
 */
using DorviVio.Windows.Common.EsShare2;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Converters;

public class NotificationStateToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var valueState = (NotificationState)value;
        // Both casts throw on null or a wrong type, so every binding must supply a
        // NotificationState parameter.
        var parameterState = (NotificationState)parameter;

        // The Disabled control acts as an on switch: with parameter Disabled, value Custom or
        // NotificationsOnly gives true, while value Disabled gives false below.
        if (parameterState == NotificationState.Disabled && (valueState == NotificationState.NotificationsOnly || valueState == NotificationState.Custom))
        {
            return true;
        }
        else if (valueState == NotificationState.Disabled)
        {
            return false;
        }
        else if (valueState == parameterState)
        {
            return true;
        }

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var parameterState = (NotificationState)parameter;
        var newValue = (Boolean)value;
        // Parameters Custom and NotificationsOnly return their own state whether the box was
        // checked or unchecked; only an unchecked Disabled control, or another parameter, yields
        // Disabled.
        if (parameterState == NotificationState.Disabled && newValue == true)
        {
            return NotificationState.Custom;
        }
        else if (parameterState == NotificationState.Custom)
        {
            return NotificationState.Custom;
        }
        else if (parameterState == NotificationState.NotificationsOnly)
        {
            return NotificationState.NotificationsOnly;
        }

        return NotificationState.Disabled;
    }
}
