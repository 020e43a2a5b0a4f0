namespace DorviVio.Windows.Common.Messages
{
    /// <summary>
    /// Values are explicit, so any stored or compared number keeps its meaning if members are
    /// reordered.
    /// </summary>
    public enum NotificationLevel
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        Debug = 3,
    }
}
