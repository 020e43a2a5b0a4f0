// Stand-in for Hardcodet.NotifyIcon.Wpf (not served; H.NotifyIcon.Wpf, which is, holds other types):
// the TaskbarIcon with the members the code sets, and BalloonIcon. Nothing is put in the tray:
// no icon shows and no tray events are raised.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon : FrameworkElement
    {
        public ImageSource IconSource { get; set; }

        public string ToolTipText { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        public event RoutedEventHandler TrayBalloonTipClicked;

        public event RoutedEventHandler TrayBalloonTipShown;

        public event RoutedEventHandler TrayBalloonTipClosed;

        public event RoutedEventHandler TrayRightMouseDown;

        public event RoutedEventHandler TrayMouseMove;

        /// <summary>Shows no balloon here.</summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
        }
    }
}
