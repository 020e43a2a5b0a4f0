/*
 * NetworkStatusService answers this request by setting IsAvailable and invoking Handler, if one is
 * given, with that same status.
 */
using System;

namespace GalsaRio.Common.Messages
{
    public class GetNetworkStatusMessage
    {
        public bool IsAvailable { get; set; }
        public Action<NetworkStatusChangedMessage> Handler { get; private set; }

        public GetNetworkStatusMessage() { }
        public GetNetworkStatusMessage(Action<NetworkStatusChangedMessage> handler)
        {
            Handler = handler;
        }
    }
}
