/*
 * NLog layout renderer "thread-name-id" that prints Logger.ThreadName of the thread rendering the
 * layout.
 */
using NLog;
using NLog.LayoutRenderers;
using System.Text;

namespace GalsaRio.Log
{
    [LayoutRenderer("thread-name-id")]
    public class ThreadNameIdLayoutRenderer : LayoutRenderer
    {
        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            builder.Append(Logger.ThreadName);
        }
    }
}
