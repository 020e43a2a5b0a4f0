/*
 * Logs every unhandled exception the app sees, from two sources hooked in the constructor: WPF
 * dispatcher exceptions and AppDomain-wide exceptions. Dispatcher exceptions are also shown to the
 * user and marked handled, so the UI thread keeps running. AppDomain exceptions are only logged,
 * because their event arguments offer no way to handle them.
 */
using GalsaRio.Log;
using System;
using System.Windows;
using System.Windows.Threading;
using DorviVio.Windows.Common;


namespace DorviVio.Windows.Explorer.Handlers
{
    public class ApplicationErrorHandler
    {
        protected App _app;
        public ApplicationErrorHandler(App app)
        {
            _app = app;
            AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;
            // Each instance adds another pair of subscriptions and nothing here removes them, so
            // construct it once per app.
            _app.DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            GalsaRio.Log.Logger.Trace("!!!!! App_DispatcherUnhandledException");
            GalsaRio.Log.Logger.Error(e.Exception);
            MessageBox.Show(e.Exception.Message, MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            // Setting Handled stops WPF from treating the exception as fatal and ending the
            // process.
            e.Handled = true;
        }

        private void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            GalsaRio.Log.Logger.Trace("!!!!! AppDomain_UnhandledException");
            // ExceptionObject is typed object and need not be an Exception; the else branch logs
            // its string form, with + "" turning a null into an empty string.
            if (e.ExceptionObject is Exception)
                GalsaRio.Log.Logger.Error(e.ExceptionObject as Exception);
            else
                GalsaRio.Log.Logger.Error(e.ExceptionObject + "");
        }
    }
}
