namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IAuthApi"/>: the OAuth providers offered for sign-in.
    /// </summary>
    public interface IAuthApi
    {
    }
}
