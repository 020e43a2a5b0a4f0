/*
 * Implements the same browser-helper contract with the WPF WebBrowser control. Creation is
 * synchronous, so IsInitialized is true as soon as CreateBrowser returns and the window's wait
 * loop passes at once. The start and end of a navigation become LoadingChanged true and false,
 * followed by Navigated with the event's URI. Because IsOneTimeNavigate is true, each handler
 * removes itself after its first call, so only the first navigation is reported. SetSilent is a
 * static utility that reaches the underlying browser object through COM to set its Silent
 * property.
 */
using DorviVio.Windows.Preview.Common;
using GalsaRio.Common.WinApi;
using GalsaRio.Log;
using Microsoft.Web.WebView2.Core;
#region Usings
	using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
#endregion
namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Helpers
{
	#region Class.
		/// <summary>
		/// The helper to handle system web browser.
		/// </summary>
		#endregion
        public class SystemBrowserHelper : IBrowserHelper
        {
            #region Properties
            private WebBrowser _wbWpf;
            /// <summary>
            /// Always true, so BrowsersList keeps this type whenever it is configured and its type
            /// loads.
            /// </summary>
            public static bool IsInstalled
			{
				get
				{	
					return true;
				}
			}
            
            public UIElement BrowserControl => _wbWpf;

            public bool IsInitialized { get; private set; }

            public bool IsOneTimeNavigate { get; private set; } = true;

            #endregion Properties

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
				_wbWpf = new WebBrowser
				{
					Visibility = Visibility.Visible,
				};
				_wbWpf.Navigating += WebBrowser_Navigating;
				_wbWpf.Navigated += WebBrowser_Navigated;

				IsInitialized = true;
			}

			public void DisposeBrowser()
            {
                if (_wbWpf != null)
                {
                    _wbWpf.Dispose();
                    _wbWpf = null;
                }
            }

			private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
			{
				Logger.Debug("Show loading indicator.");
				LoadingChanged?.Invoke(true);

				// The handler detaches after the first navigation, so later navigations, including
				// the about:blank sent when the window closes, raise no loading events.
				if (IsOneTimeNavigate) _wbWpf.Navigating -= WebBrowser_Navigating;
			}

			private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
			{				
				Logger.Debug("Hide loading indicator.");
				LoadingChanged?.Invoke(false);

				if (IsOneTimeNavigate) _wbWpf.Navigated -= WebBrowser_Navigated;
				// Uses the URI from the event args; the handler was just removed, so this is the
				// last Navigated this helper raises.
				Navigated?.Invoke(this, e.Uri.AbsoluteUri);
			}

			public async Task<string> GetCookie(string cookieName)
			{
				var url = _wbWpf.Source.AbsoluteUri;
				// The URL is read on the calling thread, because the control must not be touched
				// from the worker thread that runs the lookup.
				return await Task.Run(() => Cookie.GetCookie(url, cookieName));
			}

			public void Navigate(string url)
			{
				_wbWpf.Navigate(url);
			}

			public Task<string> GetHtmlContent()
			{
				// The document is fetched on the calling thread as dynamic, and the late-bound
				// read then runs on a thread-pool thread; innerHTML gives the root element's
				// content without the html tag itself.
				dynamic doc = _wbWpf.Document;
				return Task.Run(() => (string)doc.documentElement.InnerHtml);
			}

			#region Custom Methods

			/// <summary>
			/// Sets the Silent property of the browser's underlying IWebBrowser2 instance.
			/// </summary>
			/// <example>
			/// <code>
			///     SystemBrowserHelper.SetSilent(webBrowser, true);
			/// </code>
			/// </example>
			public static void SetSilent(WebBrowser browser, bool silent)
			{
				if (browser == null)
					throw new ArgumentNullException("browser");

				// get an IOleServiceProvider
				IOleServiceProvider serviceProvider = browser.Document as IOleServiceProvider;
				// When the document is missing or does not implement the interface, the "as" cast
				// gives null and the method does nothing.
				if (serviceProvider != null)
				{
					// request the IWebBrowser2 service
					var webBrowserServiceGuid = new Guid("0002DF05-0000-0000-C000-000000000046");
					var iid = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E"); 
					object webBrowser;
					// QueryService is PreserveSig, so a failure comes back as an HRESULT instead
					// of an exception; that value is discarded, and only a non-null result leads
					// on.
					serviceProvider.QueryService(ref webBrowserServiceGuid, ref iid, out webBrowser);
					if (webBrowser != null)
					{
						// call the Silent property
						webBrowser.GetType().InvokeMember(
							"Silent",
							System.Reflection.BindingFlags.Instance |
							System.Reflection.BindingFlags.Public |
							System.Reflection.BindingFlags.PutDispProperty,
							null,
							webBrowser,
							new object[] { silent });
					}
				}
			}
			#endregion Custom Methods
			#endregion Methods

			#region COM Interop
			/// <summary>
			/// Declared here with its COM interface ID so the document object can be cast to it at
			/// run time.
			/// </summary>
			[ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
			InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
			private interface IOleServiceProvider
			{
				[PreserveSig]
				int QueryService([In] ref Guid guidService,
								 [In] ref Guid riid,
								 [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
			}

			#endregion
			#region Custom Methods
			/// <summary>
			/// Empty, so with this helper IsStopBeforeLoad only shows the URL message box before
			/// navigating.
			/// </summary>
			public void ShowDevTools()
            {
            }
            #endregion Custom Methods
        }
    }
