namespace GalsaRio.Common.ActiveDirectory
{
    /// <summary>
    /// Result of <see cref="ADConnectionValidator.IsConnectionAlive"/>.
    /// </summary>
    public enum AdConnectionStatus
    {
        Success,
        NoLogonServer,
        NoKerberosTicket,
    }
}
