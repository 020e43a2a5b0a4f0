/*
 * Message carrying the new network availability after a detected change.
 */
namespace GalsaRio.Common.Messages
{
    public class NetworkStatusChangedMessage
    {
        public bool IsAvailable { get; set; }
    }
}
