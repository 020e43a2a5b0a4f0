/*
 * Hosts a browser control that runs an interactive OAuth login and captures the resulting cookie.
 * The constructor creates a browser helper of the configured type and embeds its control. Once the
 * window has loaded, it polls until the helper is initialized and then opens the login URL. When a
 * navigation matches the redirect pattern, the cookie is read and the dialog result is set to
 * true. If the browser cannot be created, the window closes itself.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Utils;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class OAuthLoginWindow
    {
        #region Private Memebers

        private IBrowserHelper _browserHelper;

        private readonly string _loginUrl = string.Empty;
        private readonly string _redirectUrl = string.Empty;

        #endregion

        #region Properties

        private bool _isBrowserControlCreated => _browserHelper?.BrowserControl != null;

        public static bool IsShowErrors { get; set; }

        /// <summary>
        /// A process-wide setting read by each new window when it picks the browser type.
        /// </summary>
        public static string BrowserControlName { get; set; } = BrowsersList.DefaultBrowser.Key;

        public string OAuthCookie { get; private set; }

        #endregion

        #region Constructor

        public OAuthLoginWindow(string loginUrl, string redirectUrl)
        {
            InitializeComponent();

            this._loginUrl = loginUrl;
            this._redirectUrl = redirectUrl;

            UIElement browserControl = null;

            // An unknown BrowserControlName falls back to the first supported browser, or to null
            // if the list is empty.
            var browserName = BrowsersList.SupportedBrowsers.Find(b => b.Key == BrowserControlName).Value ?? BrowsersList.SupportedBrowsers.FirstOrDefault().Value;
            try
            {
                // Any failure here is reported in a message box and leaves browserControl null;
                // this includes a missing type, a failed cast or a CreateBrowser exception. With
                // no control, Loaded then closes the window.
                _browserHelper = (IBrowserHelper)Activator.CreateInstance(browserName);

                _browserHelper.OnError += ShowError;
                _browserHelper.Navigated += BrowserHelper_Navigated;

                _browserHelper.CreateBrowser();

                browserControl = _browserHelper.BrowserControl;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error initializing preview - " + ex.Message + " !");
            }

            if (browserControl != null) gridWB.Children.Add(browserControl);

            this.Loaded += OAuthLoginWindow_Loaded;
        }

        #endregion

        #region Events

        private void BrowserHelper_Navigated(IBrowserHelper browser, string url)
        {
            // If we navigated to the redirect URL, it means the login was successful. Close the window and return true
            if (Regex.IsMatch(url, _redirectUrl, RegexOptions.IgnoreCase))
            {
                // The redirect URL is used as a regular expression that can match anywhere in the
                // URL, so characters such as '.' are treated as pattern syntax. The continuation
                // may run off the UI thread, which is why DialogResult is set through the
                // Dispatcher.
                _browserHelper.GetCookie(SoapClientAuthData.OAUTH_COOKIE_NAME).ContinueWith(result =>
                {
                    OAuthCookie = result.Result;

                    Dispatcher.InvokeAsync(() => DialogResult = true);
                });
            }
        }

        private async void OAuthLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked first, so that a window without a browser closes instead of polling forever.
            if (!_isBrowserControlCreated)
            {
                Close();

                return;
            }

            // Wait until browser controller is initialized
            await BrowserLoaded();
        }

        private async Task BrowserLoaded()
        {
            // Waiting for the browser to initialize; a helper that drops its control because
            // initialization failed closes the window.
            while (!_browserHelper.IsInitialized)
            {
                if (!_isBrowserControlCreated)
                {
                    Close();
                    return;
                }
                // The loop polls every 500 ms, and navigation happens only after IsInitialized
                // turns true.
                await Task.Delay(500);
            }

            _browserHelper.Navigate(_loginUrl);
        }

        private void ShowError(string errorText, Action action)
        {
            // Errors are suppressed only when IsShowErrors is false and the browser exists;
            // without a browser control, errors are always shown.
            if (!IsShowErrors && _isBrowserControlCreated)
                return;

            // Invoke blocks the calling thread until the message box is dismissed, and then the
            // optional action runs on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                MessageBox.Show(this, errorText, Title, MessageBoxButton.OK, MessageBoxImage.Hand);

                action?.Invoke();
            });
        }

        #endregion
    }
}
