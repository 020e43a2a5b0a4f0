using System;

namespace GalsaRio.Common.ActiveDirectory
{
    /// <summary>
    /// This piece tells whether the machine is joined to a domain and whether the session signed in
    /// through it.
    /// </summary>
    public partial class ADConnectionValidator
    {
        /// <summary>
        /// True when the machine is joined to a domain (NetGetJoinInformation); false when it can't
        /// be read.
        /// </summary>
        public bool IsJoined
        {
            get
            {
                try
                {
                    var status = WinApiProvider.NetJoinStatus.NetSetupUnknownStatus;
                    IntPtr pInfo = IntPtr.Zero;
                    int result = WinApiProvider.NetGetJoinInformation(null, ref pInfo, ref status);
                    if (pInfo != IntPtr.Zero)
                        WinApiProvider.NetApiBufferFree(pInfo);
                    return result == 0 && status == WinApiProvider.NetJoinStatus.NetSetupDomainName;
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("AD connection error - {0}: {1}", ex.GetType().Name, ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Single sign-on needs a joined machine and a domain session: a local account reports the
        /// machine name as its domain.
        /// </summary>
        public bool IsSsoAvailable =>
            IsJoined && !Environment.MachineName.Equals(Environment.UserDomainName, StringComparison.OrdinalIgnoreCase);
    }
}
