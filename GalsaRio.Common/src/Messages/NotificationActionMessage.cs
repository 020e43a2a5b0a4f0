using System.Collections.Generic;

namespace GalsaRio.Common.Messages
{
    /// <summary>
    /// Sent when the user presses a notification button: its action and every argument it carried.
    /// </summary>
    public class NotificationActionMessage
    {
        public string Action { get; set; }
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
    }
}
