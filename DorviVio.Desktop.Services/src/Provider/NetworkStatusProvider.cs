/*
 * Tracks whether the network is reachable and finds a TLS protocol setting that can reach a given
 * server. Network change events and power status messages both lead to SignalAvailabilityChange.
 * It rereads availability unless the device is resuming, and sends a NetworkStatusChangedMessage
 * only when the value flips. SetTlsProtocolConnection probes protocols in a fixed fallback order
 * through CheckTlsProtocolConnection and caches the winner per configured mode and URL. Probing
 * sets the process-wide ServicePointManager.SecurityProtocol, and a probe throws at once while
 * IsAvailable is false.
 */
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Message;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.Services.Helper;
using Microsoft.Extensions.Logging;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DorviVio.Desktop.Services.Provider
{
    public class NetworkStatusProvider : INetworkStatusProvider
    {
        private readonly NetworkStatusHelper _networkStatusHelper;
        private readonly IDevicePowerStatusProvider _devicePowerStatusProvider;
        private readonly IMessenger _messenger;
        private readonly ILogger<NetworkStatusProvider> _logger;

        /// <summary>
        /// Together with _tlsProtocolConfigured this is the cache key: a repeat call with the same
        /// mode and URL reuses _tlsProtocolUse.
        /// </summary>
        private string _tlsProtocolUrl;
        private TlsProtocolMode _tlsProtocolConfigured;
        /// <summary>
        /// Null until some probe succeeds, so the first call always probes; a failed call leaves
        /// the previous value in place.
        /// </summary>
        private TlsProtocolMode? _tlsProtocolUse;

        public bool IsAvailable { get; private set; }

        public NetworkStatusProvider(IDevicePowerStatusProvider devicePowerStatusProvider, IMessenger messenger, ILogger<NetworkStatusProvider> logger, NetworkStatusHelper networkStatusHelper)
        {
            _networkStatusHelper = networkStatusHelper;
            _devicePowerStatusProvider = devicePowerStatusProvider;
            _messenger = messenger;
            _logger = logger;

            NetworkChange.NetworkAvailabilityChanged += NetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged += NetworkAddressChanged;
            // a change ignored while resuming is checked again when the resume ends and its power status is sent
            _messenger.Register<DevicePowerStatusMessage>(this, message => { if (isSignalReady) SignalAvailabilityChange(); });

            // Sets the starting value without sending a message, so listeners hear only of later
            // changes.
            IsAvailable = _networkStatusHelper.IsNetworkAvailable();
        }

        private void NetworkAddressChanged(object sender, EventArgs e)
        {
            _logger.LogDebug("NetworkAddressChanged happened.");
            // Marks a pending check. If SignalAvailabilityChange is skipped during resume, the
            // flag stays true so the next power status message reruns the check.
            isSignalReady = true;
            SignalAvailabilityChange();
        }

        private void NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            _logger.LogDebug("IsAvailable - {0}", e.IsAvailable);
            isSignalReady = true;
            SignalAvailabilityChange();
        }

        /// <summary>
        /// Cleared only at the end of a check that was not skipped for resuming.
        /// </summary>
        private bool isSignalReady;
        private void SignalAvailabilityChange()
        {
            //update network status if network is available or missing
            //ignore while device power is resuming
            if (_devicePowerStatusProvider.Status == DevicePowerStatus.Resuming)
                return;

            var isAvailable = _networkStatusHelper.IsNetworkAvailable();
            // The message goes out only on a real change. For example, an address change while
            // still online rereads true against true and sends nothing.
            if (isAvailable != IsAvailable)
            {
                IsAvailable = isAvailable;
                _messenger.Send<NetworkStatusChangedMessage>(new NetworkStatusChangedMessage(IsAvailable));
            }
            isSignalReady = false;
        }

        public async Task<TlsProtocolMode> SetTlsProtocolConnection(TlsProtocolMode tlsProtocol, string url)
        {
            //Try to connect to server with update tlsProtocol                    
            try
            {
                // A cache hit returns from inside the try, so the ServicePointManager update after
                // the try/catch does not run again for it.
                if (_tlsProtocolUse.HasValue && _tlsProtocolConfigured == tlsProtocol && _tlsProtocolUrl == url)
                {
                    return _tlsProtocolUse.Value;
                }

                // Stored before probing because the catch branches read it to pick the fallback
                // order, even when every probe fails.
                _tlsProtocolConfigured = tlsProtocol;

                _logger.LogDebug("TlsProtocolConfigured: {0}", _tlsProtocolConfigured);

                //if configured is auto, check supported default is TLS12.
                await CheckTlsProtocolConnection(_tlsProtocolConfigured == TlsProtocolMode.Auto ? TlsProtocolMode.TLS12 : _tlsProtocolConfigured, url);
                _tlsProtocolUrl = url;
                _tlsProtocolUse = _tlsProtocolConfigured;
            }
            catch
            {
                //if configured is auto and default is not support, then check support another
                if (_tlsProtocolConfigured == TlsProtocolMode.Auto)
                {
                    // Auto order is TLS12, then TLS10, then Auto (TLS 1.0, 1.1 and 1.2 together);
                    // the first probe that does not throw wins.
                    try
                    {
                        _logger.LogDebug("Try TLSProtocol: {0}", TlsProtocolMode.TLS10);
                        await CheckTlsProtocolConnection(TlsProtocolMode.TLS10, url);
                        _tlsProtocolUrl = url;
                        _tlsProtocolUse = TlsProtocolMode.TLS10;
                    }
                    catch
                    {
                        if (_tlsProtocolConfigured == TlsProtocolMode.Auto)
                        {
                            _logger.LogDebug("Try TLSProtocol: {0}", TlsProtocolMode.Auto);
                            // If this last probe throws, the exception reaches the caller, and
                            // SecurityProtocol stays at the Auto set made during the probe.
                            await CheckTlsProtocolConnection(TlsProtocolMode.Auto, url);
                            _tlsProtocolUrl = url;
                            _tlsProtocolUse = TlsProtocolMode.Auto;
                        }
                        else
                        {
                            throw;
                        }

                    }
                }
                else
                {
                    try
                    {
                        //try reverse setting.
                        TlsProtocolMode tlsProtocolUse = _tlsProtocolConfigured == TlsProtocolMode.TLS10 ? TlsProtocolMode.TLS12 : TlsProtocolMode.TLS10;
                        _logger.LogDebug("Try TLSProtocol: {0}", tlsProtocolUse);
                        await CheckTlsProtocolConnection(tlsProtocolUse, url);
                        _tlsProtocolUrl = url;
                        _tlsProtocolUse = tlsProtocolUse;
                    }
                    catch
                    {
                        //try auto
                        _logger.LogDebug("Try TLSProtocol: {0}", TlsProtocolMode.Auto);
                        // A failure here propagates to the caller and _tlsProtocolUse is not
                        // changed.
                        await CheckTlsProtocolConnection(TlsProtocolMode.Auto, url);
                        _tlsProtocolUrl = url;
                        _tlsProtocolUse = TlsProtocolMode.Auto;
                    }
                }
            }

            //update ServicePoint with value Protocool
            SetServicePointManagerTlsProtocol(_tlsProtocolUse.Value, url);
            return _tlsProtocolUse.Value;
        }

        /// <summary>
        /// Counts the server as reachable when any HTTP response arrives, even an error status. It
        /// throws when there is no response, such as on a socket or handshake failure, or when the
        /// network is marked unavailable.
        /// </summary>
        private async Task CheckTlsProtocolConnection(TlsProtocolMode tlsProtocol, string url)
        {
            _logger.LogInformation("tlsProtocol - {1}, SoapUrl - {0}", url, tlsProtocol);

            if (!IsAvailable)
            {
                throw new Exception("Network error.");
            }

            // Applied before the request so the handshake for this probe uses the protocol under
            // test.
            SetServicePointManagerTlsProtocol(tlsProtocol, url);

            var uri = new Uri(url);
            string baseUrl = uri.ToString();
            string pathUrl = uri.PathAndQuery;
            // Cuts PathAndQuery off the end to keep only scheme, host and any port. For a
            // PathAndQuery of "/svc.asmx?a=1" (13 characters), the last 13 characters are dropped.
            string serverUrl = baseUrl.Substring(0, baseUrl.Length - pathUrl.Length);
            var req = (HttpWebRequest)WebRequest.Create(serverUrl);
            // A redirect answer is taken as the server's own reply instead of being followed to
            // another location.
            req.AllowAutoRedirect = false;

            HttpWebResponse resp = null;
            try
            {
                resp = (HttpWebResponse)await req.GetResponseAsync();
                _logger.LogInformation("Success");
                return;
            }
            catch (WebException ex)
            {
                // Logs the HTTP status name when there is an HTTP response, "<not null>" for any
                // other response type, and "<null>" when there is none.
                string weResult = ex.Response != null ? ex.Response is System.Net.HttpWebResponse ? (ex.Response as System.Net.HttpWebResponse).StatusCode.ToString() : "<not null>" : "<null>";
                _logger.LogInformation("WebException (Response - {1}): {2}: (HResult - 0x{3:X8}) {0}", ex.Message, weResult, ex.GetType().Name, ex.HResult);
                if (ex.InnerException != null)
                {
                    // Walks the whole inner exception chain. Socket errors also log their native
                    // and socket error codes.
                    for (Exception iex = ex.InnerException; iex != null; iex = iex.InnerException)
                    {
                        if (iex is SocketException)
                        {
                            SocketException sex = iex as SocketException;
                            _logger.LogInformation(" - InnerException: {1}: (HResult - 0x{2:X8}, NativeErrorCode - {3}, SocketErrorCode - {4}) {0}",
                                iex.Message, iex.GetType(), iex.HResult, sex.NativeErrorCode, sex.SocketErrorCode);
                        }
                        else
                        {
                            _logger.LogInformation(" - InnerException: {1}: (HResult - 0x{2:X8}) {0}",
                                iex.Message, iex.GetType(), iex.HResult);
                        }
                    }
                }
                try
                {
                    // Abort failures are ignored so the result decision below still runs.
                    req.Abort();
                }
                catch { }
                // With no response the server was never reached under this protocol, so the
                // failure is rethrown. An HTTP error response returns as success.
                if (ex.Response == null)
                    throw;
                return;
            }
            catch (Exception ex)
            {
                _logger.LogInformation("Exception: {1}: {0}", ex.Message, ex.GetType());
                throw;
            }
            finally
            {
                //close response to discard connection
                try
                {
                    // Closing releases the probe connection. Errors on close are swallowed so they
                    // cannot replace the result or exception above.
                    if (resp != null)
                        resp.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Only Auto, TLS10 and TLS12 change SecurityProtocol; any other value leaves it as it was.
        /// The setting affects every later request in the process.
        /// </summary>
        public void SetServicePointManagerTlsProtocol(TlsProtocolMode tlsProtocol, string url = null)
        {
            if (tlsProtocol == TlsProtocolMode.Auto)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            else if (tlsProtocol == TlsProtocolMode.TLS10)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }
            else if (tlsProtocol == TlsProtocolMode.TLS12)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }

            try
            {
                //clear exists ConnectionGroups
                if (url != null)
                {
                    // Closes the default connection group of open connections to this URL so later
                    // requests open new connections under the new protocol. Failures, such as a
                    // malformed URL, are logged and not thrown.
                    ServicePoint sp = ServicePointManager.FindServicePoint(new Uri(url));
                    if (sp != null && sp.CurrentConnections > 0)
                        sp.CloseConnectionGroup(string.Empty);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }
    }
}
