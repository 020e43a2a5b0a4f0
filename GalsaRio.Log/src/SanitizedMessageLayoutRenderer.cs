/*
 * Renders the formatted message for "${sanitized-message}": when the raw message contains '|', the
 * text is cut at that position and leading spaces are trimmed, then Logger.SanitizeMessage cleans
 * and caps the rest.
 */
using NLog;
using NLog.LayoutRenderers;
using System.Text;

namespace GalsaRio.Log
{
    [LayoutRenderer("sanitized-message")]
    public class SanitizedMessageLayoutRenderer : LayoutRenderer
    {
        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            string formattedMessage = logEvent.FormattedMessage;
            var index = logEvent.Message.IndexOf('|');
            if (index != -1)
            {
                formattedMessage = formattedMessage.Substring(index + 1).TrimStart();
            }
            builder.Append(Logger.SanitizeMessage(formattedMessage));
        }
    }
}
