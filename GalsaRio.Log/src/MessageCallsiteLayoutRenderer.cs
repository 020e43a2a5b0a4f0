/*
 * Renders a call-site label for NLog layouts as "${message-callsite}". When the raw message
 * contains '|', the text before the first one is used. Otherwise it uses the last dotted segment
 * of the caller class name, or of the logger name, plus "." and the caller member when known, so
 * "MyApp.OrderService" and "Save" give "OrderService.Save". The result is trimmed;
 * sanitized-message prints the text after the '|'.
 */
using NLog;
using NLog.LayoutRenderers;
using System;
using System.Text;

namespace GalsaRio.Log
{
    [LayoutRenderer("message-callsite")]
    public class MessageCallsiteLayoutRenderer : LayoutRenderer
    {
        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            var index = logEvent.Message.IndexOf('|');
            string msg = "";
            if (index != -1)
            {
                msg = logEvent.Message.Substring(0, index);
            }
            else
            {
                var name = logEvent.CallerClassName ?? logEvent.LoggerName;
                if (name != null)
                {
                    index = name.LastIndexOf(".");
                    if (index != -1)
                    {
                        name = name.Substring(index + 1);
                    }
                }
                else
                {
                    name = "";
                }

                if (logEvent.CallerMemberName != null)
                {
                    name += "." + logEvent.CallerMemberName;
                }

                msg = name;
            }

            builder.Append(msg.Trim());
        }
    }
}
