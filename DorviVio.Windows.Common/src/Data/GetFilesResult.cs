/*
 * Pairs returned file infos with an optional last event id.
 */
using System.Collections.Generic;

namespace DorviVio.Windows.Common.Data
{
    public class GetFilesResult
    {
        public int? LastEventId { get; set; }

        public IEnumerable<ESFileInfo> Files { get; set; }
    }
}
