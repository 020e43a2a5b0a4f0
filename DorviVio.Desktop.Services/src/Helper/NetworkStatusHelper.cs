/*
 * Decides whether a usable network connection exists. It first asks the OS whether any network is
 * available, then looks for an interface that is up, is not loopback or tunnel, and has both
 * received and sent bytes. Any exception is logged and reported as no network.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace DorviVio.Desktop.Services.Helper
{
    public class NetworkStatusHelper
    {
        private readonly ILogger<NetworkStatusHelper> _logger;
        public NetworkStatusHelper(ILogger<NetworkStatusHelper> logger)
        {
            _logger = logger;
        }

        public bool IsNetworkAvailable()
        {
            try
            {
                // This is a quick OS-wide check that avoids enumerating interfaces when the OS
                // already reports no network.
                if (!NetworkInterface.GetIsNetworkAvailable())
                    return false;

                return NetworkInterface.GetAllNetworkInterfaces().Any(iface =>
                {
                    if (iface.OperationalStatus != OperationalStatus.Up
                        || iface.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        || iface.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                        return false;

                    // Requiring traffic in both directions means an interface that is up but idle,
                    // such as a new adapter with zero bytes received, does not count.
                    var statistic = iface.GetIPStatistics();
                    return statistic.BytesReceived > 0 && statistic.BytesSent > 0;
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
                // A failure while querying interfaces counts as offline rather than reaching the
                // caller.
                return false;
            }
        }
    }
}
