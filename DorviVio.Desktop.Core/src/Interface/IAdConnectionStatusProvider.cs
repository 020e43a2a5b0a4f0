/*
 * Contract for user names and for directory connection, IsSsoAvailable and join status.
 * IsConnectionAlive returns an AdConnectionStatus.
 */
using DorviVio.Desktop.Core.Model;

namespace DorviVio.Desktop.Core.Interface
{
    public interface IAdConnectionStatusProvider
    {        
        string CurrentDomainUsername { get; }
        string FqdnUsername { get; }

        AdConnectionStatus IsConnectionAlive();
        bool IsSsoAvailable { get; }
        bool IsJoined();
    }
}
