namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// Carries no data; sent each time the clipboard content changes.
    /// </summary>
    public class ClipboardChangedMessage
    {
    }
}
