namespace GalsaRio.Common.Models
{
    /// <summary>
    /// Kind of a notification; Alert adds the warning logo to the toast.
    /// </summary>
    public enum NotificationType
    {
        Info,
        Warning,
        Error,
        Alert,
    }
}
