/*
 * Acts as the CEF load handler: it collects the source of each loaded frame and the text of each
 * load error into HtmlContent. It also forwards loading-state changes and errors to the callbacks
 * given at construction. Frame source is fetched asynchronously, so blocks are appended in the
 * order the fetches complete, not the order the frames loaded.
 */
using System;
using CefSharp;
using GalsaRio.Log;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Handler
{
    internal class PreviewDocumentLoadHandler : ILoadHandler
    {
        public string HtmlContent { get; private set; }

        private Action<string, Action> _onError;
        private Action<bool> _loadingChanged;

        public PreviewDocumentLoadHandler(Action<string, Action> onError, Action<bool> loadingChanged)
        {
            _onError = onError;
            _loadingChanged = loadingChanged;
        }

        /// <summary>
        /// Separates blocks with a blank line, so adding "a" and then "b" gives "a", two newlines,
        /// "b". HtmlContent is never cleared, so it grows across navigations.
        /// </summary>
        public void AddHtmlContent(string htmlContent)
        {
            if (!string.IsNullOrEmpty(HtmlContent))
            {
                HtmlContent += Environment.NewLine + Environment.NewLine;
            }

            HtmlContent += htmlContent;
        }

        public void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs frameLoadEndArgs)
        {
            frameLoadEndArgs.Frame.GetSourceAsync().ContinueWith(html =>
            {
                // If the source fetch faulted, Result throws inside the continuation and nothing
                // is appended.
                AddHtmlContent(html.Result);
            } );
        }

        public void OnFrameLoadStart(IWebBrowser chromiumWebBrowser, FrameLoadStartEventArgs frameLoadStartArgs)
        {
        }

        public void OnLoadError(IWebBrowser chromiumWebBrowser, LoadErrorEventArgs loadErrorArgs)
        {
            var content = $" *** Chromium: ErrorCode - {loadErrorArgs.ErrorCode}, ErrorText - {loadErrorArgs.ErrorText}, Url - {loadErrorArgs.FailedUrl}";

            Logger.Warn(content);

            AddHtmlContent(content);

            // The second argument is null, so no retry action is offered with the error.
            _onError?.Invoke(content, null);
        }

        public void OnLoadingStateChange(IWebBrowser chromiumWebBrowser, LoadingStateChangedEventArgs loadingStateChangedArgs)
        {
            Logger.Debug($"IsLoading - {loadingStateChangedArgs.IsLoading}");

            _loadingChanged?.Invoke(loadingStateChangedArgs.IsLoading);
        }
    }
}
