/*
 * Fetches share recipient suggestions for one drive from the share API on a thread-pool thread,
 * filtered by the typed text and the four include flags.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Utils;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Providers
{
    public class ShareUserGroupAutoCompleteProvider : ShareUserAutoCompleteProvider
    {
        public bool IncludeExternal { get; set; }
        public bool IncludeInternal { get; set; }
        public bool IncludeGroups { get; set; }
        public bool IncludeExternalGroups { get; set; }

        public Guid DriveId { get; set; }
        /// <summary>
        /// All include flags end up false; IncludeExternalGroups is not set here and keeps its
        /// default of false.
        /// </summary>
        public ShareUserGroupAutoCompleteProvider(Guid driveId) : base()
        {
            this.IncludeExternal = false;
            this.IncludeInternal = false;
            this.IncludeGroups = false;
            this.DriveId = driveId;
        }

        public async override Task<List<UserToShareExtended>> GetSuggestions(string filter)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Result blocks the worker thread until the call finishes. A null response
                    // yields null, and any exception is logged and also returns null, so callers
                    // must handle null.
                    return Common.SoapManager.Instance.ShareApi
                        .GetRecipients(DriveId.ToString(), IncludeExternal, IncludeInternal, IncludeGroups, IncludeExternalGroups, filter).Result?.Result;
                }
                catch (Exception ex)
                {
                    Logger.Error(ExceptionUtil.GetExceptionMessage(ex));
                    return null;
                }
            });
        }
    }
}
