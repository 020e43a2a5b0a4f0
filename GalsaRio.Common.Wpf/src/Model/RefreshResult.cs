namespace GalsaRio.Common.Wpf.Model
{
    /// <summary>
    /// How a refresh run in a progress window ended.
    /// </summary>
    public enum RefreshResult
    {
        Success,
        Failed,
        TimeOut,
        Canceled
    }
}
