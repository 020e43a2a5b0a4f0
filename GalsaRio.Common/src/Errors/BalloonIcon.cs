namespace GalsaRio.Common.Errors
{
    /// <summary>
    /// Icon of a tray balloon; the values follow the tray icon's own balloon icons (None, Info,
    /// Warning, Error), so callers cast between them.
    /// </summary>
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error,
    }
}
