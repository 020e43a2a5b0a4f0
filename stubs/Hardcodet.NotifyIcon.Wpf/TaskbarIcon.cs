// Stand-in for Hardcodet.NotifyIcon.Wpf (not served; H.NotifyIcon.Wpf, which is, holds other types):
// the TaskbarIcon with the members the code sets, and BalloonIcon. It hands on to the .NET
// Framework's System.Windows.Forms NotifyIcon: the icon drawn from IconSource, the tooltip, shown
// while Visibility is Visible, the WPF ContextMenu opened at the pointer on a right click,
// DoubleClickCommand run on a double click, balloons, and the Tray* events raised from the tray's.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>The balloon's icon; the values are those of WinForms' ToolTipIcon, which callers cast from.</summary>
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon : FrameworkElement
    {
        /// <summary>The longest tooltip a WinForms NotifyIcon takes.</summary>
        private const int MaxToolTipLength = 63;

        private readonly Forms.NotifyIcon notifyIcon = new Forms.NotifyIcon();
        private IntPtr iconHandle;
        private ImageSource iconSource;
        private string toolTipText;

        static TaskbarIcon()
        {
            VisibilityProperty.OverrideMetadata(typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(Visibility.Visible, (d, e) => ((TaskbarIcon)d).UpdateVisible()));
        }

        public TaskbarIcon()
        {
            notifyIcon.MouseDoubleClick += NotifyIcon_MouseDoubleClick;
            notifyIcon.MouseDown += NotifyIcon_MouseDown;
            notifyIcon.MouseUp += NotifyIcon_MouseUp;
            notifyIcon.MouseMove += (s, e) => TrayMouseMove?.Invoke(this, new RoutedEventArgs());
            notifyIcon.BalloonTipClicked += (s, e) => TrayBalloonTipClicked?.Invoke(this, new RoutedEventArgs());
            notifyIcon.BalloonTipShown += (s, e) => TrayBalloonTipShown?.Invoke(this, new RoutedEventArgs());
            notifyIcon.BalloonTipClosed += (s, e) => TrayBalloonTipClosed?.Invoke(this, new RoutedEventArgs());
            // The tray keeps an icon whose process is gone until the pointer passes over it.
            Dispatcher.ShutdownStarted += (s, e) => notifyIcon.Dispose();
            UpdateVisible();
        }

        public ImageSource IconSource
        {
            get => iconSource;
            set
            {
                // The icon is drawn anew only when another image is set (each sync status sets one).
                if (value != iconSource)
                {
                    iconSource = value;
                    SetIcon(value);
                }
            }
        }

        public string ToolTipText
        {
            get => toolTipText;
            set
            {
                toolTipText = value;
                SetToolTip(value);
            }
        }

        public ICommand DoubleClickCommand { get; set; }

        public event RoutedEventHandler TrayBalloonTipClicked;

        public event RoutedEventHandler TrayBalloonTipShown;

        public event RoutedEventHandler TrayBalloonTipClosed;

        public event RoutedEventHandler TrayRightMouseDown;

        public event RoutedEventHandler TrayMouseMove;

        /// <summary>
        /// Shows the balloon over the icon. How long it stays is Windows' choice since Vista, so no
        /// timeout is asked for.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            // WinForms refuses an empty text; the shell shows a blank line for it.
            notifyIcon.ShowBalloonTip(0, title, string.IsNullOrEmpty(message) ? " " : message, (Forms.ToolTipIcon)symbol);
        }

        private void UpdateVisible()
        {
            notifyIcon.Visible = Visibility == Visibility.Visible;
        }

        private void SetToolTip(string text)
        {
            // The shell's own limit is 127 characters; WinForms takes fewer.
            if (text != null && text.Length > MaxToolTipLength)
            {
                text = text.Substring(0, MaxToolTipLength - 3) + "...";
            }

            notifyIcon.Text = text;
        }

        /// <summary>Draws the image at the tray's icon size and hands it to the tray as an icon.</summary>
        private void SetIcon(ImageSource source)
        {
            IntPtr oldHandle = iconHandle;
            iconHandle = IntPtr.Zero;
            if (source == null)
            {
                notifyIcon.Icon = null;
            }
            else
            {
                var size = Forms.SystemInformation.SmallIconSize;
                var visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen())
                {
                    context.DrawImage(source, new Rect(0, 0, size.Width, size.Height));
                }

                var bitmap = new RenderTargetBitmap(size.Width, size.Height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    stream.Position = 0;
                    using (var drawingBitmap = new System.Drawing.Bitmap(stream))
                    {
                        iconHandle = drawingBitmap.GetHicon();
                    }
                }

                notifyIcon.Icon = System.Drawing.Icon.FromHandle(iconHandle);
            }

            if (oldHandle != IntPtr.Zero)
            {
                DestroyIcon(oldHandle);
            }
        }

        private void NotifyIcon_MouseDoubleClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left && DoubleClickCommand?.CanExecute(null) == true)
            {
                DoubleClickCommand.Execute(null);
            }
        }

        private void NotifyIcon_MouseDown(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Right)
            {
                TrayRightMouseDown?.Invoke(this, new RoutedEventArgs());
            }
        }

        /// <summary>The menu opens on the right button's release, as the tray's menus do.</summary>
        private void NotifyIcon_MouseUp(object sender, Forms.MouseEventArgs e)
        {
            var menu = ContextMenu;
            if (e.Button != Forms.MouseButtons.Right || menu == null)
            {
                return;
            }

            menu.DataContext = DataContext;
            menu.Placement = PlacementMode.MousePoint;
            menu.IsOpen = true;
            // A menu of a window that is not in front would stay open when the user clicks
            // elsewhere; bringing the menu's own window to the front lets it close.
            if (PresentationSource.FromVisual(menu) is HwndSource source)
            {
                SetForegroundWindow(source.Handle);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);
    }
}
