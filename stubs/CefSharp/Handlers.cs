// Stand-in for CefSharp.dll (CefSharp.Common package, not served): the load and context-menu
// handler interfaces and their arguments, as the code implements and reads them.
using System;

namespace CefSharp
{
    public enum CefErrorCode { NameNotResolved = -105 }

    public interface ILoadHandler
    {
        void OnFrameLoadStart(IWebBrowser chromiumWebBrowser, FrameLoadStartEventArgs frameLoadStartArgs);

        void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs frameLoadEndArgs);

        void OnLoadingStateChange(IWebBrowser chromiumWebBrowser, LoadingStateChangedEventArgs loadingStateChangedArgs);

        void OnLoadError(IWebBrowser chromiumWebBrowser, LoadErrorEventArgs loadErrorArgs);
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode) { Frame = frame; }

        public IFrame Frame { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading) { IsLoading = isLoading; }

        public bool IsLoading { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            ErrorCode = errorCode; ErrorText = errorText; FailedUrl = failedUrl;
        }

        public CefErrorCode ErrorCode { get; }

        public string ErrorText { get; }

        public string FailedUrl { get; }
    }

    public interface IContextMenuParams { }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
    }
}
