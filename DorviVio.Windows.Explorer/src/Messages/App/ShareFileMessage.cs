/*
 * Message carrying the list of files to share.
 */
using DorviVio.Windows.Common.EsShare;
using System.Collections.Generic;

namespace DorviVio.Windows.Explorer.Messages.App
{
    public class ShareFileMessage
    {
        public List<ShareFileInfo> FilesToShare { get; set; }
    }
}
