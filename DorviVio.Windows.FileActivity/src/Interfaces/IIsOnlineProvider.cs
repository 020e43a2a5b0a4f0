/*
 * Reports, through one read-only flag, whether the application counts itself as online.
 */
namespace DorviVio.Windows.FileActivity.Interfaces
{
    public interface IIsOnlineProvider
    {
        bool IsOnline { get; }
    }
}
