/*
 * Pairs returned sync file events with an optional last event id.
 */
using System.Collections.Generic;

namespace DorviVio.Windows.Common.Data
{
    public class GetSyncEventsResult
    {
        public int? LastEventId { get; set; }

        public IEnumerable<SyncFileInfo> Events { get; set; }
    }
}
