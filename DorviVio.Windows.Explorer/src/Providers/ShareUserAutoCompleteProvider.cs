/*
 * Fetches user suggestions for sharing from the SOAP share handler on a thread-pool thread. The
 * two flags go into the query unchanged, and both start false. GetSuggestions returns null instead
 * of throwing when the call fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Utils;
using GalsaRio.Log;

namespace DorviVio.Windows.Explorer.Providers
{
    /// <summary>
    /// Service for providing user autocomplete suggestions for sharing purposes.
    /// </summary>
    public class ShareUserAutoCompleteProvider
    {

        public bool IsOnlyExternal { get; set; }
        public bool IsOnlyInternal { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; private set; }
        public CancellationToken CancellationToken => CancellationTokenSource.Token;

        public ShareUserAutoCompleteProvider()
        {
            CancellationTokenSource = new CancellationTokenSource();
            IsOnlyExternal = false;
            IsOnlyInternal = false;
        }

        public virtual async Task<List<UserToShareExtended>> GetSuggestions(string filter)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Result blocks this pool thread until the SOAP task completes. A null task
                    // gives null. An exception from the task is caught below and logged, and the
                    // method then returns null.
                    return ShareSoapHandler.Instance.GetUsersToShare(IsOnlyExternal, IsOnlyInternal, filter)?.Result;
                }
                catch (Exception x)
                {
                    Logger.Error(ExceptionUtil.GetExceptionMessage(x));
                    return null;
                }
            });
        }
    }
}
