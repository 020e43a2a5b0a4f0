/*
 * Result values returned by IsConnectionAlive: success, general error, or rejected credentials.
 */
namespace DorviVio.Desktop.Core.Model
{
    public enum AdConnectionStatus
    {
        Success,
        Error,
        InvalidUserOrPassword,
    }
}
