/*
 * XML payload for sync-window messages: selected paths plus one tag string.
 */
namespace DorviVio.Windows.ContextMenuEx.Model
{
    using System.Collections.Generic;

    public class ExplorerDataItem
    {
        public List<string> Files { get; set; }
        public string Extra { get; set; }
    }
}
