using System.Threading;
using NLog;
using Xunit;

namespace GalsaRio.Log.Tests
{
    public class LayoutRendererTests
    {
        [Fact]
        public void CallsitePrefix_IsSplitFromTheSanitizedMessage()
        {
            var evt = new LogEventInfo(LogLevel.Info, "A.B.Worker", null, "Sync.Run | item {0}\r\n\r\n\r\ndone", new object[] { "x\u0001\u0002y" });

            Assert.Equal("Sync.Run", new MessageCallsiteLayoutRenderer().Render(evt));
            Assert.Equal("item x?y\n\ndone", new SanitizedMessageLayoutRenderer().Render(evt));
        }

        [Fact]
        public void Callsite_WithoutPrefix_IsShortClassAndMember()
        {
            var evt = new LogEventInfo(LogLevel.Info, "A.B.Logger", "plain");
            Assert.Equal("Logger", new MessageCallsiteLayoutRenderer().Render(evt));

            evt.SetCallerInfo("A.B.Worker", "Run", null, 0);
            Assert.Equal("Worker.Run", new MessageCallsiteLayoutRenderer().Render(evt));
            Assert.Equal("plain", new SanitizedMessageLayoutRenderer().Render(evt));
        }

        [Fact]
        public void ThreadNameId_UsesTheNameOrTheManagedId()
        {
            string named = null, unnamed = null;
            var evt = new LogEventInfo(LogLevel.Info, "L", "m");
            var t1 = new Thread(() => { Thread.CurrentThread.Name = "Sync_3"; named = new ThreadNameIdLayoutRenderer().Render(evt); });
            var t2 = new Thread(() => { unnamed = new ThreadNameIdLayoutRenderer().Render(evt) + "|" + Thread.CurrentThread.ManagedThreadId; });
            t1.Start(); t1.Join(); t2.Start(); t2.Join();

            Assert.Equal("Sync_3", named);
            var parts = unnamed.Split('|');
            Assert.Equal("Thread_" + parts[1], parts[0]);
        }
    }
}
