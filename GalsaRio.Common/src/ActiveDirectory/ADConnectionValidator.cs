using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Principal;
using GalsaRio.Log;

namespace GalsaRio.Common.ActiveDirectory
{
    /// <summary>
    /// Checks that the Windows session can sign in to its domain (single sign-on) and remembers
    /// the domain account of the last good sign-in.
    /// </summary>
    public partial class ADConnectionValidator
    {
        private const uint DS_DIRECTORY_SERVICE_REQUIRED = 0x00000010;
        private const uint DS_RETURN_DNS_NAME = 0x40000000;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int DsGetDcName(string computerName, string domainName, IntPtr domainGuid, string siteName, uint flags, out IntPtr domainControllerInfo);

        private string fCurrentDomainName;
        private string fCurrentDomainUsername;

        /// <summary>
        /// "user@domain" of the account saved by <see cref="SaveCurrentLoginInfo"/>, or null before
        /// that.
        /// </summary>
        public string FqdnUsername =>
            string.IsNullOrEmpty(fCurrentDomainUsername) || string.IsNullOrEmpty(fCurrentDomainName)
                ? null
                : $"{(fCurrentDomainUsername.Split('\\') is string[] parts && parts.Length > 1 ? parts[1] : fCurrentDomainUsername)}@{fCurrentDomainName}";

        /// <summary>
        /// NoLogonServer when no domain controller answers, NoKerberosTicket when the session did
        /// not sign in through Kerberos, so the service can't be reached with it.
        /// </summary>
        public AdConnectionStatus IsConnectionAlive()
        {
            try
            {
                var result = DsGetDcName(null, null, IntPtr.Zero, null, DS_DIRECTORY_SERVICE_REQUIRED | DS_RETURN_DNS_NAME, out IntPtr info);
                if (info != IntPtr.Zero)
                    WinApiProvider.NetApiBufferFree(info);
                if (result != 0)
                {
                    Logger.Warn("AD connection error - DsGetDcName: {0}", result);
                    return AdConnectionStatus.NoLogonServer;
                }

                using (var identity = WindowsIdentity.GetCurrent())
                {
                    var authenticationType = identity.AuthenticationType;
                    Logger.Debug("AD connected, authentication - {0}", authenticationType);
                    return "Kerberos".Equals(authenticationType, StringComparison.OrdinalIgnoreCase)
                        ? AdConnectionStatus.Success
                        : AdConnectionStatus.NoKerberosTicket;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("AD connection error - {0}: {1}", ex.GetType().Name, ex.Message);
                return AdConnectionStatus.NoLogonServer;
            }
        }

        /// <summary>
        /// Keeps the domain and account of the current session; runs once, later calls keep the
        /// first values.
        /// </summary>
        public void SaveCurrentLoginInfo()
        {
            if (!string.IsNullOrEmpty(fCurrentDomainUsername))
                return;

            try
            {
                fCurrentDomainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    fCurrentDomainUsername = identity.Name;
                }
                Logger.Info("{0}, {1}", fCurrentDomainName, fCurrentDomainUsername);
            }
            catch (Exception ex)
            {
                Logger.Error("AD connection error - {0}: {1}", ex.GetType().Name, ex.Message);
            }
        }
    }
}
