// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Input): its input controls as the plain WPF ones.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
    }

    public class RadDateTimePicker : DatePicker
    {
    }
}
