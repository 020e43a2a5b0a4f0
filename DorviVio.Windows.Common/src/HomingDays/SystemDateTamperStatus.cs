namespace DorviVio.Windows.Common.HomingDays
{
    /// <summary>
    /// Result of the check for a system clock moved back (CheckHomingStatusTask): Normal, Warning
    /// for the first detections, Locked once the tamper count is exceeded.
    /// </summary>
    public enum SystemDateTamperStatus
    {
        Normal,
        Warning,
        Locked
    }
}
