using System.Windows;

namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// Announces that a window has loaded and passes the window itself.
    /// </summary>
    public class WindowLoadedMessage
    {
        public Window Window { get; }

        public WindowLoadedMessage(Window window)
        {
            Window = window;
        }
    }
}
