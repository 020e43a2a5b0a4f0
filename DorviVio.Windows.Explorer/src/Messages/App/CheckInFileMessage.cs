/*
 * Message carrying a file URL and its storage settings for check-in.
 */
using DorviVio.Windows.Common.Config;

namespace DorviVio.Windows.Explorer.Messages.App
{
    public class CheckInFileMessage
    {
        public StorageSettings Storage { get; set; }
        public string FileUrl { get; set; }
    }
}
