// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.RibbonView): the ribbon as plain WPF tabs, groups and buttons.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadRibbonView : TabControl
    {
        public static readonly DependencyProperty ApplicationMenuProperty =
            DependencyProperty.Register(nameof(ApplicationMenu), typeof(object), typeof(RadRibbonView));

        public object ApplicationMenu
        {
            get => GetValue(ApplicationMenuProperty);
            set => SetValue(ApplicationMenuProperty, value);
        }
    }

    public class RadRibbonTab : HeaderedItemsControl
    {
    }

    public class RadRibbonGroup : HeaderedItemsControl
    {
    }

    public class RadRibbonButton : Button
    {
    }

    public class ApplicationMenu : ItemsControl
    {
    }
}
