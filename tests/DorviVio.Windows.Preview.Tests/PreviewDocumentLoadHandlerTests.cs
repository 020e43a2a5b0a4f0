using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Handler;
using Xunit;

namespace DorviVio.Windows.Preview.Tests
{
    public class PreviewDocumentLoadHandlerTests
    {
        private class Frame : IFrame
        {
            public string Url => "http://127.0.0.1/doc";

            public string Source { get; set; }

            public Task<string> GetSourceAsync() => Task.FromResult(Source);
        }

        [Fact]
        public void FrameSourcesAndLoadErrorsAreCollectedAndForwarded()
        {
            var errors = new List<Tuple<string, Action>>();
            var handler = new PreviewDocumentLoadHandler((text, action) => errors.Add(Tuple.Create(text, action)), null);
            var frame = new Frame { Source = "<html>A</html>" };

            handler.OnFrameLoadEnd(null, new FrameLoadEndEventArgs(null, frame, 200));
            Assert.True(SpinWait.SpinUntil(() => handler.HtmlContent != null, 5000));
            handler.OnLoadError(null, new LoadErrorEventArgs(null, frame, CefErrorCode.NameNotResolved, "ERR_NAME_NOT_RESOLVED", "http://127.0.0.1/missing"));

            var error = " *** Chromium: ErrorCode - NameNotResolved, ErrorText - ERR_NAME_NOT_RESOLVED, Url - http://127.0.0.1/missing";
            Assert.Equal("<html>A</html>" + Environment.NewLine + Environment.NewLine + error, handler.HtmlContent);
            var reported = Assert.Single(errors);
            Assert.Equal(error, reported.Item1);
            Assert.Null(reported.Item2);
        }

        [Fact]
        public void LoadingStateIsForwarded()
        {
            var states = new List<bool>();
            var handler = new PreviewDocumentLoadHandler(null, states.Add);

            handler.OnLoadingStateChange(null, new LoadingStateChangedEventArgs(null, false, false, true));
            handler.OnLoadingStateChange(null, new LoadingStateChangedEventArgs(null, false, false, false));

            Assert.Equal(new[] { true, false }, states);
        }
    }
}
