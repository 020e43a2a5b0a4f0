/*
 * NLog target registered as "UiTarget" that passes each event's formatted message to
 * MessageReceived handlers synchronously inside Write, once per event even within a batch. The
 * target's Layout is not applied, and without a handler the events are discarded.
 */
using NLog;
using NLog.Common;
using NLog.Targets;
using System;
using System.Collections.Generic;

namespace GalsaRio.Log
{
    [Target("UiTarget")]
    public class UiTarget : TargetWithLayout
    {
        public event Action<string> MessageReceived;

        public UiTarget()
        {
        }

        protected override void Write(AsyncLogEventInfo logEvent)
        {
            MessageReceived?.Invoke(logEvent.LogEvent.FormattedMessage);
        }

        protected override void Write(IList<AsyncLogEventInfo> logEvents)
        {
            foreach (var logEvent in logEvents)
            {
                MessageReceived?.Invoke(logEvent.LogEvent.FormattedMessage);
            }
        }

        protected override void Write(LogEventInfo logEvent)
        {
            MessageReceived?.Invoke(logEvent.FormattedMessage);
        }
    }
}
