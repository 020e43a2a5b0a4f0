/*
 * Immutable message telling whether the network is available, fixed at construction.
 */
namespace DorviVio.Desktop.Core.Message
{
    public class NetworkStatusChangedMessage
    {
        public bool IsAvailable { get; }

        public NetworkStatusChangedMessage(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }
    }
}
