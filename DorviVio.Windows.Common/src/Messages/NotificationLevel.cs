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
        // Stored in the app's notification list only (NotificationsHandler shows it nowhere else).
        Success = 4,
        // Shown as a system notification with its own actions (TaskbarIconHandler's update notice).
        Notify = 5,
    }
}
