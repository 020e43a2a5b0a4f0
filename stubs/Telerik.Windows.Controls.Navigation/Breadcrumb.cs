// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Navigation): RadBreadcrumb as a plain ItemsControl with the properties the code sets and watches, and the CurrentItemChanged event the main window's address bar hooks.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadBreadcrumb : ItemsControl
    {
        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(RadBreadcrumb),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadBreadcrumb)d).CurrentItemChanged?.Invoke(d, EventArgs.Empty)));

        /// <summary>Raised after CurrentItem changed.</summary>
        public event EventHandler CurrentItemChanged;

        public static readonly DependencyProperty IsTextModeProperty =
            DependencyProperty.Register(nameof(IsTextMode), typeof(bool), typeof(RadBreadcrumb), new PropertyMetadata(false));

        public static readonly DependencyProperty IsHistoryOpenProperty =
            DependencyProperty.Register(nameof(IsHistoryOpen), typeof(bool), typeof(RadBreadcrumb), new PropertyMetadata(false));

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public bool IsTextMode
        {
            get => (bool)GetValue(IsTextModeProperty);
            set => SetValue(IsTextModeProperty, value);
        }

        public bool IsHistoryOpen
        {
            get => (bool)GetValue(IsHistoryOpenProperty);
            set => SetValue(IsHistoryOpenProperty, value);
        }

        public bool IsTextModeEnabled { get; set; } = true;

        /// <summary>The path text of the current item (read by the code when text mode opens).</summary>
        public string Path { get; set; }
    }
}
