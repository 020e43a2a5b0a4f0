// Stand-in for System.Windows.MessageBoxButton, MessageBoxImage, MessageBoxResult and
// MessageBoxOptions of WPF's PresentationFramework (test runs under Mono only): the enums a view
// (IView) answers with, with WPF's values; and MessageBox, which shows nothing here and answers None.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
    }

    public enum MessageBoxImage
    {
        None = 0,
        Hand = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    [Flags]
    public enum MessageBoxOptions
    {
        None = 0,
        DefaultDesktopOnly = 0x20000,
        ServiceNotification = 0x200000,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBoxResult.None;
    }
}
