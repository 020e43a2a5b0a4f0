/*
 * Signs in through a SoapManager while a non-cancellable progress window is shown, and can then
 * fetch the server's default policy. Login opens the window and runs LoginProgressTask inside it;
 * both record a failure in Exception and ErrorMessage and return false instead of throwing. A SOAP
 * error with code -115 becomes a question to the user, and on OK the login is retried with the
 * second flag set. The WS version is checked before the login and again on the way out.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalsaRio.Log;
using GalsaRio.Common.Wpf.Utils;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Resources;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Tasks.Settings
{
    internal class LoginTask
    {
        public LoginTask() : this(null, false, false) { }
        /// <summary>
        /// The owner-taking constructor forwards here with IsSetParent true whenever an owner is
        /// given.
        /// </summary>
        public LoginTask(SoapManager? soapManager, bool needRetrievePolicy = false, bool isSetParent = false)
        {
            SoapManager = soapManager;
            NeedRetrievePolicy = needRetrievePolicy;
            IsSetParent = isSetParent;
            ErrorMessage = null;
            Exception = null;
        }
        public LoginTask(SoapManager? soapManager, bool needRetrievePolicy = false, Window? owner = null) : this(soapManager, needRetrievePolicy, owner != null)
        {
            _owner = owner;
        }

        public SoapManager? SoapManager { get; set; }
        public bool NeedRetrievePolicy { get; set; }
        public bool IsSetParent { get; set; }
        public Policy? LastPolicy { get; set; }
        public string? ErrorMessage { get; set; }
        public Exception? Exception { get; set; }

        /// <summary>
        /// Passed to the progress window as its owner when set; otherwise the window gets null.
        /// </summary>
        Window? _owner = null;

        /// <summary>
        /// Looked up in the application resources on each read; the as cast yields null if the key
        /// is missing or not a string.
        /// </summary>
        static string sStringConnectingToServer => Application.Current.Resources[@"StringConnectingToServer"] as string;
        static string sStringNoSoapManager => Application.Current.Resources[@"StringNoSoapManager"] as string;
        static string sStringRevtrievingServerSettings => Application.Current.Resources[@"StringRevtrievingServerSettings"] as string;

        /// <summary>
        /// Clears the last error, then awaits the progress window's task. LoginProgressTask catches
        /// its own errors, so this catch sees failures from creating or running the window.
        /// </summary>
        public async Task<bool> Login()
        {
            var res = false;
            Exception = null;
            ErrorMessage = null;
            try
            {
                ProgressWindow wnd = (_owner == null) ? new ProgressWindow(IsSetParent, null) : new ProgressWindow(IsSetParent, _owner);
                wnd.SetProgressMode(true);
                wnd.SetCancellable(false);
                wnd.UpdateProgressBar(1, 0);
                res = await wnd.StartProgressTask<bool>(sStringConnectingToServer, System.Windows.Application.Current?.Dispatcher, null, null, LoginProgressTask, null);
            }
            catch (Exception ex)
            {
                Exception = ex;
                ErrorMessage = ExceptionUtil.GetExceptionMessage(ex);
                GalsaRio.Log.Logger.Error(ex);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Only error code -115 can be handled: the user is asked, and on OK loginRes is replaced
        /// by the result of a second Login call. Returning false makes the caller rethrow, or
        /// leaves the exception inside the AggregateException.
        /// </summary>
        private bool handleLoginError(SoapHandlerException shex, ProgressWindow wnd, ref bool loginRes)
        {
            var handled = false;
            if (shex.ErrorCode == -115)
            {
                handled = AskToSignInHere(wnd);
                if (handled)
                {
                    loginRes = SoapManager.Login(false, true);
                }
            }
            return handled;
        }

        /// <summary>
        /// The message box is shown with Invoke on the UI dispatcher because this runs inside the
        /// progress task. The call blocks until the user answers. A method of its own, so only
        /// the -115 answer needs WPF's Dispatcher.Invoke compiled (Mono, where the tests run, has
        /// none, and the other refusals then keep their own message).
        /// </summary>
        private static bool AskToSignInHere(ProgressWindow wnd)
        {
            var handled = false;
            Application.Current.Dispatcher.Invoke(() =>
            {
                handled = MessageBox.Show(wnd, LocaleStrings.Instance.StringWarningLoggedInFromAnotheDevice, MessageBoxEs.Title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK;
            });
            return handled;
        }

        public bool LoginProgressTask(ProgressWindow wnd, CancellationToken ct, object parameter)
        {
            var loginRes = false;
            try
            {
                // Cleared first so that a failed or cancelled run leaves null rather than an older
                // policy.
                LastPolicy = null;
                if (SoapManager == null)
                {
                    throw new Exception(sStringNoSoapManager);
                }
                SoapManager.ResetBlockLogin();
                try
                {
                    SoapManager.CheckWSVersion();
                    loginRes = SoapManager.Login(false, false);
                }
                catch (SoapHandlerException shex)
                {
                    var handled = handleLoginError(shex, wnd, ref loginRes);
                    if (!handled)
                    {
                        throw;
                    }
                }
                catch (AggregateException aex)
                {
                    // Handle throws again if any inner exception is not an absorbed SOAP error;
                    // the outer catch then records it.
                    aex.Handle(_ex =>
                    {
                        return _ex is SoapHandlerException shex && handleLoginError(shex, wnd, ref loginRes);
                    });
                }
                if (loginRes)
                {
                    // The policy is fetched only after a successful login and when not cancelled;
                    // Result blocks this worker thread until it arrives.
                    if (NeedRetrievePolicy && !ct.IsCancellationRequested)
                    {
                        wnd.SetMessage(sStringRevtrievingServerSettings);
                        LastPolicy = SoapManager.GetDefaultConfig().Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a rethrown SOAP error, is stored for the caller and turns
                // the result into false.
                Exception = ex;
                ErrorMessage = ExceptionUtil.GetExceptionMessage(ex);
                GalsaRio.Log.Logger.Error(ex);
                loginRes = false;
            }
            finally
            {
                // Runs after every attempt, whether it succeeded or failed.
                SoapManager?.CheckWSVersion();
            }
            return loginRes;
        }
    }
}
