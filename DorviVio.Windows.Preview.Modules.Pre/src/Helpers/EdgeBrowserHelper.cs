/*
 * Implements the browser-helper contract on top of the WebView2 control. CreateBrowser builds the
 * control only when the detector finds a runtime, wires its navigation events to LoadingChanged
 * and Navigated, and starts engine setup in the background. Without a runtime it raises OnError on
 * a worker thread, with an action that opens the runtime download page. IsInitialized turns true
 * only once CoreWebView2 is ready. Navigate, GetCookie, GetHtmlContent and ShowDevTools use the
 * control directly, so they belong between that point and DisposeBrowser, which clears the field.
 */
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Utils.WebView2;
using GalsaRio.Log;
using Microsoft.Web.WebView2.Core;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Helpers
{
    public class EdgeBrowserHelper : IBrowserHelper
    {
		private Microsoft.Web.WebView2.Wpf.WebView2 _wbEdge;
        
        /// <summary>
        /// Static so that BrowsersList can read it by reflection before any instance exists;
        /// detection runs on the UI thread through the synchronous Dispatcher.Invoke, and any
        /// exception is logged and counts as not installed.
        /// </summary>
        public static bool IsInstalled
        {
			get
			{
				// Captured by the lambda; Invoke blocks until the lambda finishes, so the value is
				// final before it is returned.
				var detected = false;

				Application.Current.Dispatcher.Invoke(() =>
				{
                    try
					{
						var info = Detector.GetInfo();
						if (info.InstallType != InstallType.NotInstalled) 
						{
							Logger.Info("Edge Browser detected: Version: {0}. InstallType: {1}", info.Version, info.InstallType);
						}
						detected = info.InstallType != InstallType.NotInstalled;
					}
						catch (Exception ex)
					{
						Logger.Warn("", ex);
					}
				});

				return detected;
			}
		}
        
        /// <summary>
        /// Null before CreateBrowser, when no runtime is found, and after DisposeBrowser; the
        /// window treats null as having no browser.
        /// </summary>
        public UIElement BrowserControl => _wbEdge;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Always true, but this helper never unsubscribes its navigation handlers, so every
        /// navigation raises the events.
        /// </summary>
        public bool IsOneTimeNavigate { get; private set; } = true;

        #region Events Definations
        public event Action<UIElement> Initialized;

        public event Action<bool> LoadingChanged;

        #pragma warning disable 67
        public event Action<string, System.Action> OnError;
        #pragma warning restore 67

        public event Action<IBrowserHelper, string> Navigated;
        #endregion Events Definations

        #region Methods
        public void CreateBrowser()
		{
			// Checks the runtime directly, without the dispatcher hop IsInstalled uses; a WPF
			// control has to be created on the UI thread, so this runs there.
			if (Detector.GetInfo().InstallType != InstallType.NotInstalled)
			{
				_wbEdge = new Microsoft.Web.WebView2.Wpf.WebView2
				{
					Visibility = Visibility.Visible,
				};
				_wbEdge.NavigationStarting += WebView2_NavigationStarting;
				_wbEdge.NavigationCompleted += WebView2_NavigationCompleted;

				// Fire-and-forget: this returns before the engine is ready, and callers wait on
				// IsInitialized. Exceptions inside it are logged, the control is released and the
				// error is reported through OnError.
				InitializeEdgeEngine();
			}
			else
			{
				// The error is raised from a thread-pool thread, so subscribers must marshal to
				// the UI; PreviewDocumentWindow.ShowError does this with Dispatcher.Invoke.
				Task.Run(() => 
				{
					OnError?.Invoke("The Microsoft Edge WebView2 engine is not installed, please download and install.", () =>
					{
						System.Diagnostics.Process.Start("https://developer.microsoft.com/en-us/microsoft-edge/webview2/");
					});
				});
			}
		}

        public void DisposeBrowser()
        {
            if (_wbEdge != null)
            {
                _wbEdge.Dispose();
                // Nulling the field makes BrowserControl null, which the window's wait loop reads
                // as a failure and answers by closing.
                _wbEdge = null;
            }
        }

		private void WebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
		{
			Logger.Debug("Show loading indicator.");
			LoadingChanged?.Invoke(true);
		}

		private void WebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			Logger.Debug("Hide loading indicator.");
			LoadingChanged?.Invoke(false);
			// Reports the control's current Source rather than a URI from the event args, after
			// the loading flag is cleared.
			Navigated?.Invoke(this, _wbEdge.Source.AbsoluteUri);
		}

		public void Navigate(string url)
		{
			// CoreWebView2 exists only after initialization, so the window waits for IsInitialized
			// before the first call.
			_wbEdge.CoreWebView2.Navigate(url);
		}

		public async Task<string> GetCookie(string cookieName)
        {
			string cookieValue = null;

			var url = _wbEdge.Source.AbsoluteUri;
            // Asks for the cookies that apply to the page currently shown.
            var cookies = await _wbEdge.CoreWebView2.CookieManager.GetCookiesAsync(url);
            // When several cookies share the name, the last one listed wins; the result is null
            // when none matches.
            foreach(var cookie in cookies)
            {
                if(cookie.Name == cookieName)
                {
					cookieValue = cookie.Value;
                }
            }

			return cookieValue;
        }

		private async void InitializeEdgeEngine()
		{
			// A fixed subfolder of the local application data directory, so every window shares
			// one WebView2 profile and its cookies.
			var userDataFolder = System.IO.Path.Combine(
			  System.Environment.GetFolderPath(
				System.Environment.SpecialFolder.LocalApplicationData), "MELNOLIX Share");
			try
			{
				// A null browser folder makes WebView2 use the installed runtime.
				var wbEdgeEnvironment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
				await _wbEdge.EnsureCoreWebView2Async(wbEdgeEnvironment);

				// Set only after EnsureCoreWebView2Async completes, so CoreWebView2 is usable
				// whenever this reads true.
				IsInitialized = true;
			}
			catch (Exception ex)
			{
				Logger.Warn("Edge Browser initialization failed.", ex);
				// Releasing the control makes BrowserControl null, which ends the window's polling
				// by closing it.
				DisposeBrowser();
				OnError?.Invoke("The Microsoft Edge WebView2 engine could not be initialized.", () => { });
			}
		}

		public async Task<string> GetHtmlContent()
		{
			// ExecuteScriptAsync returns the script result JSON-encoded, so the markup arrives as
			// a quoted string with escaped characters.
			return await _wbEdge.ExecuteScriptAsync("document.documentElement.outerHTML;");
		}

        public void ShowDevTools()
        {
            _wbEdge.CoreWebView2.OpenDevToolsWindow();
        }
        #endregion Methods
    }
}
