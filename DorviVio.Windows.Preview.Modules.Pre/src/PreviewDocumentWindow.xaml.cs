/*
 * A WPF window shows a document file or URI in whichever browser helper is configured. The
 * constructor builds the view model through an overridable factory, picks the helper type from
 * BrowsersList by the static BrowserControlName, subscribes to its loading and error events,
 * creates the control and adds it to the grid. On Loaded it waits until the helper reports itself
 * initialized, notifies the view model, then navigates to the document URI or the file path.
 * Closing blanks the browser, removes the control, deletes the file unless a subclass turned that
 * off, and disposes the helper. The static settings apply to windows created or loaded after they
 * are set.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Preview.Common.Configuration;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Helpers;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Utils;
using GalsaRio.Common;
using GalsaRio.Log;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument
{
    /// <summary>
    /// Interaction logic for PreviewDocumentWindow.xaml
    /// </summary>
    public partial class PreviewDocumentWindow : Window
    {
        #region Properties

        /// <summary>
        /// Cast on each access; null if DataContext holds another type.
        /// </summary>
        private PreviewDocumentViewModel _viewModel => DataContext as PreviewDocumentViewModel;
        
        /// <summary>
        /// Defaults to the first supported browser's key, so initializing this class runs the
        /// BrowsersList scan.
        /// </summary>
        public static string BrowserControlName { get; set; } = BrowsersList.DefaultBrowser.Key;
        
        public static bool IsEnablePreviewThumbnail { get; set; }

        public static bool IsStopBeforeLoad { get; set; }

        public static bool IsShowErrors { get; set; }

        /// <summary>
        /// WebEditDocumentWindow sets this to false after the base constructor; it is read only
        /// when the window closes.
        /// </summary>
        protected bool IsDeleteFileOnClose { get; set; } = true;
        
        /// <summary>
        /// False when no helper was made or when the helper has dropped its control, as
        /// EdgeBrowserHelper does after a failed engine start.
        /// </summary>
        protected bool IsBrowserControlCreated 
        { 
            get => BrowserHelper?.BrowserControl != null;
        }

        public IBrowserHelper BrowserHelper { get; private set; }

        #endregion Properties

        #region Construction and Initialization

        public PreviewDocumentWindow(string filePath, string documentName)
        {
            InitializeComponent();

            Logger.Debug(string.Format("filePath - {0}, documentName - {1}", filePath, documentName));
            // CreateViewModel is virtual and called from the constructor, so an override runs
            // before the derived class's constructor body.
            DataContext = CreateViewModel(filePath, documentName);

            Logger.Debug(string.Format("IsEnablePreviewThumbnail - {0}, BrowserControlName - {1}", IsEnablePreviewThumbnail, BrowserControlName));
            _viewModel.IsEnablePreviewThumbnail = IsEnablePreviewThumbnail;

            UIElement ctlBrowser = null;
            // Find returns a default pair with a null Type when no key matches, so the ?? falls
            // back to the first supported browser, or to null if the list is empty.
            var typeBrowser = BrowsersList.SupportedBrowsers.Find(b => b.Key == BrowserControlName).Value ?? BrowsersList.SupportedBrowsers.FirstOrDefault().Value;
            try
            {
                // A null type makes CreateInstance throw, which the catch reports; BrowserHelper
                // then stays null and the Loaded handler closes the window.
                BrowserHelper = (IBrowserHelper)Activator.CreateInstance(typeBrowser);
                // Loading changes are marshalled with Dispatcher.Invoke because the helper may
                // raise them off the UI thread.
                BrowserHelper.LoadingChanged += isLoading => Dispatcher.Invoke(() => _viewModel.IsLoading = isLoading);
                BrowserHelper.OnError += ShowError;
                // Both handlers are attached before CreateBrowser, so no event raised during
                // creation is missed.
                BrowserHelper.CreateBrowser();
                ctlBrowser = BrowserHelper.BrowserControl;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error initializing preview - {ex.Message} !");
            }

            // Without a control the grid stays empty, and the Loaded handler closes the window.
            if (ctlBrowser != null)
            {
                gridWB.Children.Add(ctlBrowser);
            }

            Loaded += PreviewDocumentWindow_Loaded;
        }

        protected virtual PreviewDocumentViewModel CreateViewModel(string filePath, string documentName)
        {
            return new PreviewDocumentViewModel(filePath, documentName);
        }

        #endregion Construction and Initialization

        #region Methods

        #region Browser.

        private void ShowError(string errorText, Action action)
        {
            // Errors are shown only when IsShowErrors is set or no browser control exists; other
            // errors are not displayed. The action runs after the box is dismissed, for example
            // opening the runtime download page.
            if(IsShowErrors || !IsBrowserControlCreated)
            {
                // Invoke is needed because OnError can be raised from a worker thread.
                Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(this, errorText, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    action?.Invoke();
                });
            }
        }

        private async void PreviewDocumentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsBrowserControlCreated)
            {
                Close();
                return;
            }

            await BrowserLoaded();
        }

        private async Task BrowserLoaded()
        {
            // Polls every 500 ms until the helper reports itself ready, because the Edge engine
            // finishes initializing asynchronously. There is no timeout; a helper that drops its
            // control because initialization failed closes the window.
            while (!BrowserHelper.IsInitialized)
            {
                if (!IsBrowserControlCreated)
                {
                    Close();
                    return;
                }
                await Task.Delay(500);
            }
            
            // The view model is notified only once the browser is ready, before the target is
            // chosen.
            _viewModel.Loaded();
            Logger.Debug(string.Format("HasDocumentUri - {0}, DocumentUri - {1}, FilePath - {2}", _viewModel.HasDocumentUri, _viewModel.DocumentUri, _viewModel.FilePath));
            var uri = _viewModel.HasDocumentUri ? _viewModel.DocumentUri : new Uri(_viewModel.FilePath);
            // A debug stop: it opens developer tools and blocks on a message box showing the URI
            // before navigating.
            if (IsStopBeforeLoad)
            {
                BrowserHelper.ShowDevTools();
                MessageBox.Show(uri.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            BrowserHelper.Navigate(uri.ToString());
        }

        #endregion Browser.

        #region Events Handler.

        /// <summary>
        /// Tears down in order: navigate away, detach the control, delete the file, dispose the
        /// helper. An exception is logged and skips the remaining steps, including disposal.
        /// </summary>
        private void PreviewDocumentWindow_Closed(object sender, EventArgs e)
        {
            Logger.Debug(string.Format("FilePath - {0}", _viewModel.FilePath));
            try
            {
                BrowserHelper.Navigate("about:blank");

                if (gridWB.Children.Count > 0)
                {
                    gridWB.Children.RemoveAt(0);
                }

                // Only the view model's FilePath is deleted, and only when it still exists, so a
                // file already gone is skipped without error.
                if (IsDeleteFileOnClose && File.Exists(_viewModel.FilePath))
                {
                    Logger.Debug(string.Format("Deleting - {0} ...", _viewModel.FilePath));
                    File.Delete(_viewModel.FilePath);
                }

                BrowserHelper.DisposeBrowser();
            }
            catch (System.Exception ex)
            {
                Logger.Warn(ex);
            }
        }

        #endregion Events Handler.

        #endregion Methods
    }
}
