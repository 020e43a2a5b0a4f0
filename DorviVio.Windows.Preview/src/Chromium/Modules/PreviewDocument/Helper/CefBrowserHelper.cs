/*
 * Wraps a CefSharp WPF browser behind IBrowserHelper. CreateBrowser builds the control with a menu
 * handler and a load handler. The load handler's loading-state callback runs
 * ChromiumWebBrowser_LoadingChanged, which raises LoadingChanged and, when loading stops,
 * Navigated with the main frame URL. The load handler is kept in a field so GetHtmlContent can
 * read the page source it collects. Navigate, GetCookie and ShowDevTools use _wbCef directly, so
 * they need CreateBrowser first and fail after DisposeBrowser.
 */
using System;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.Wpf;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Handler;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using GalsaRio.Log;

namespace DorviVio.Windows.Preview.Chromium.Modules.PreviewDocument.Helper
{
    /// <summary>
    /// Wrapper around the Cef browser.
    /// </summary>
    public class CefBrowserHelper : IBrowserHelper
    {
        private ChromiumWebBrowser _wbCef;

        /// <summary>
        /// Checks that the CEF runtime can be used by creating and disposing a throwaway browser on
        /// the UI dispatcher. Any exception is logged and gives false. Dispatcher.Invoke blocks
        /// until the delegate finishes, so detected is set before it is returned.
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                var detected = false;

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var browser = new ChromiumWebBrowser();
                        browser.Dispose();
                        detected = true;
                    }
                    catch (Exception e)
                    {
                        Logger.Warn("", e);
                    }

                }));

                return detected;
            }
        }

        public UIElement BrowserControl => _wbCef;

        /// <summary>
        /// <para>Fired when ChromiumWebBrowser LoadingStateChange event is triggered.</para>
        /// <para>Indicates whether the browser is loading or not.</para>
        /// </summary>
        public event Action<bool> LoadingChanged;

        /// <summary>
        /// Error page
        /// </summary>
        public event Action<string, Action> OnError;

        /// <summary>
        /// Navigate
        /// </summary>
        public event Action<IBrowserHelper, string> Navigated;

        private PreviewDocumentLoadHandler _loadHandler;

        public void CreateBrowser()
        {
            var wbCef = new ChromiumWebBrowser()
            {
                Visibility = Visibility.Visible,
                MenuHandler = new PreviewDocumentMenuHandler(),
                LoadHandler = _loadHandler = new PreviewDocumentLoadHandler(OnError, ChromiumWebBrowser_LoadingChanged),
                AllowDrop = false
            };

             wbCef.IsBrowserInitializedChanged += WbCef_IsBrowserInitializedChanged;

            _wbCef = wbCef;
        }

        public void DisposeBrowser()
        {
            if (_wbCef != null)
            {
                _wbCef.Dispose();
                _wbCef = null;
            }
        }

        private void ChromiumWebBrowser_LoadingChanged(bool isLoading)
        {
            LoadingChanged?.Invoke(isLoading);
            // Navigated fires only when a load ends, carrying whatever URL the main frame holds at
            // that point.
            if (!isLoading)
            {
                var currentUrl = _wbCef.BrowserCore.MainFrame.Url;
                Navigated?.Invoke(this, currentUrl);
            }
        }

        /// <summary>
        /// Reads the cookies for the current main frame URL. If several cookies share the name, the
        /// last one visited wins. If none match, the result is null.
        /// </summary>
        public async Task<string> GetCookie(string cookieName)
        {
            string cookieValue = null;
            var url = _wbCef.BrowserCore.MainFrame.Url;
            var cookies = await Cef.GetGlobalCookieManager().VisitUrlCookiesAsync(url, false);
            foreach (var cookie in cookies)
            {
                if (cookie.Name == cookieName)
                {
                    cookieValue = cookie.Value;
                }
            }
            return cookieValue;
        }

        public void Navigate(string url)
        {
            _wbCef.Load(url);
        }

        /// <summary>
        /// First use should need wait for IsBrowserInitialized is true.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WbCef_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Logger.Debug($"wbCef.IsBrowserInitialized - {_wbCef.IsBrowserInitialized}");

            // IsInitialized is only ever set to true and is never reset, not even by
            // DisposeBrowser.
            if (_wbCef.IsBrowserInitialized)
            {
                IsInitialized = true;
            }
        }

        public bool IsInitialized { get; private set; }

        public Task<string> GetHtmlContent()
        {
            // Returns the source collected so far, which is null if no browser was created or
            // nothing has loaded yet.
            return Task.Run(() => _loadHandler?.HtmlContent);
        }

        public void ShowDevTools()
        {
            _wbCef.BrowserCore.ShowDevTools();
        }

        /// <summary>
        /// No code in this class changes it, so it stays true.
        /// </summary>
        public bool IsOneTimeNavigate { get; private set; } = true;
    }
}
