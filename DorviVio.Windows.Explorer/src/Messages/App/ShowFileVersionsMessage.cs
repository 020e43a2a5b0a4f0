/*
 * Message carrying a file URL and its storage settings for showing versions.
 */
using DorviVio.Windows.Common.Config;

namespace DorviVio.Windows.Explorer.Messages.App
{
    public class ShowFileVersionsMessage
    {
        public StorageSettings Storage { get; set; }
        public string FileUrl { get; set; }
    }
}
