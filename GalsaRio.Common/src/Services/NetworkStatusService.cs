/*
 * Tracks whether the machine has a usable network and broadcasts NetworkStatusChangedMessage
 * through the messenger when that changes. Both system network events mark a signal as pending and
 * re-check availability. While IsResuming is true the check is deferred, and clearing IsResuming
 * runs it if a signal arrived in the meantime. A message is sent only when the computed
 * availability differs from the stored one, and GetNetworkStatusMessage requests are answered in
 * place from the stored value.
 */
using GalsaRio.Common.Messages;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Net.NetworkInformation;

namespace GalsaRio.Common.Services
{
    public class NetworkStatusService
    {
        private IMessenger _messenger;
        public bool IsAvailable { get; private set; }

        private bool isResuming;
        private bool isSignalReady;
        public bool IsResuming 
        {
            get
            {
                return isResuming;
            }
            set
            {              
                isResuming = value;
                // Replays an event that arrived while resuming; isSignalReady stays true until a
                // check completes, because the early return in SignalAvailabilityChange skips the
                // reset.
                if (!isResuming && isSignalReady)
                {
                    SignalAvailabilityChange();
                }
            }
        }

        public NetworkStatusService(IMessenger messenger)
        {
            _messenger = messenger;

            _messenger.Register<GetNetworkStatusMessage>(this, GetNetworkStatusMessageHandler);
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(DoNetworkAvailabilityChanged);
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(DoNetworkAddressChanged);
            // The initial state is measured without sending a message, so receivers learn it only
            // by asking or from a later change.
            IsAvailable = IsNetworkAvailable();
        }

        private void GetNetworkStatusMessageHandler(GetNetworkStatusMessage message)
        {
            // The answer is written into the request object itself, so the sender reads it from
            // the message it sent.
            message.IsAvailable = IsAvailable;
            message.Handler?.Invoke(new NetworkStatusChangedMessage() { IsAvailable = IsAvailable });
        }

        private void DoNetworkAddressChanged(object sender, EventArgs e)
        {
            isSignalReady = true;
            SignalAvailabilityChange();
        }

        private void DoNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            isSignalReady = true;
            SignalAvailabilityChange();
        }

        private void SignalAvailabilityChange()
        {
            if (isResuming)
            {
                return;
            }
            bool isAvail = IsNetworkAvailable();
            if (isAvail != IsAvailable)
            {
                IsAvailable = isAvail;                
                _messenger.Send<NetworkStatusChangedMessage>(new NetworkStatusChangedMessage() { IsAvailable = IsAvailable });
            }
            isSignalReady = false;
        }

        private static bool IsNetworkAvailable()
        {
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface ni in interfaces)
                    {
                        // An interface counts only if it is up, is neither tunnel nor loopback,
                        // and has both received and sent IPv4 bytes.
                        if (ni.OperationalStatus == OperationalStatus.Up &&
                            ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                            ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        {
                            IPv4InterfaceStatistics statistics = ni.GetIPv4Statistics();

                            if ((statistics.BytesReceived > 0) &&
                                (statistics.BytesSent > 0))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "IsNetworkAvailable exception");
                // Any failure while querying interfaces is logged and reported as no network.
                return false;
            }
        }
    }
}
