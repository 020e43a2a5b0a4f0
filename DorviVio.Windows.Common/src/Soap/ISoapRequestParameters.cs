namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="ISoapRequestParameters"/>.
    /// </summary>
    public interface ISoapRequestParameters
    {
        /// <summary>
        /// Gets the Timeout.
        /// </summary>
        int Timeout { get; }
    }
}
