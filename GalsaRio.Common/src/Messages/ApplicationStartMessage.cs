/*
 * Message carrying a hide flag and a URL for application start.
 */
namespace GalsaRio.Common.Messages
{
    public class ApplicationStartMessage
    {
        public bool IsHide { get; set; }
        public string UrlToOpen { get; set; }
    }
}
