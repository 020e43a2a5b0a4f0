using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace GalsaRio.Common.Logging
{
    /// <summary>
    /// ILogger helpers: Here() returns a logger that prefixes each message with the calling file,
    /// line and member.
    /// </summary>
    public static class LoggerExtensions
    {
        public static ILogger Here(this ILogger logger, [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return new CallSiteLogger(logger, $"{Path.GetFileName(sourceFilePath)}:{sourceLineNumber} {memberName}");
        }

        public static void LogMethodEntered(this ILogger logger, string methodName)
        {
            logger.LogDebug("{MethodName} entered", methodName);
        }

        private sealed class CallSiteLogger : ILogger
        {
            private readonly ILogger _inner;
            private readonly string _callSite;

            public CallSiteLogger(ILogger inner, string callSite)
            {
                _inner = inner;
                _callSite = callSite;
            }

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // Passed on as plain text, so the prefix survives providers that render the
                // message template themselves.
                _inner.Log(logLevel, eventId, _callSite + ": " + formatter(state, exception), exception, (s, e) => s);
            }

            public bool IsEnabled(LogLevel logLevel) => _inner.IsEnabled(logLevel);

            public IDisposable BeginScope<TState>(TState state) => _inner.BeginScope(state);
        }
    }
}
