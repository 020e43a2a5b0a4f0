/*
 * Saves and refreshes the user settings screen's state. Save runs on a worker thread and moves
 * through progress windows on the UI dispatcher in a fixed order: field checks (Validate over
 * GetErrors), sign-in, a storage and settings refresh test capped at 30 seconds, an optional cache
 * reset, then storing. A failed check, sign-in, test or declined cache reset skips the steps after
 * it. RefreshSettings closes the settings window and runs RefreshSettingsDelegate, whose outcome
 * decides which message is shown and whether the app shuts down. Both refresh paths start
 * file-activity tasks from the Autofac resolver and block until each one reports Finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using DorviVio.Desktop.ApiClient.OpenApi;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Soap13;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Interfaces.Tasks;
using DorviVio.Windows.Explorer.Providers;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Common.Wpf.Utils;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Diagnostics;
using DorviVio.Windows.LocalStore;
using ShareSoapHandler = DorviVio.Windows.Common.Soap.ShareSoapHandler;
using RefreshResult = GalsaRio.Common.Wpf.Model.RefreshResult;

namespace DorviVio.Windows.Explorer.ViewModel.Settings {
    public partial class UserSettingsUCState : INotifyDataErrorInfo {

        private void ClearProviders() {
            this.Providers.Clear();
        }

        /// <summary>
        /// Sets IsLoadingProviders before clearing, so the list is already marked as loading while
        /// it is empty; EndProvidersLoad turns the flag back off.
        /// </summary>
        private void BeginProvidersLoad() {
            IsLoadingProviders = true;
            this.Providers.Clear();
        }

        private void AddProvider(OAuthProviderInfoEx provider) {
            this.Providers.Add(provider);
        }

        /// <summary>
        /// Returns the value of the assignment, which is always false.
        /// </summary>
        private bool EndProvidersLoad() {
            return IsLoadingProviders = false;
        }

        /// <summary>
        /// A parameter of true skips the confirmation; any other value, including null or false,
        /// asks first, and only a Yes answer calls Initialize.
        /// </summary>
        protected virtual void Cancel(Object parameter) {
            if ((parameter as bool?) == true || view.ShowMessageBox("Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes) {
                Initialize();
            }
        }

        /// <summary>
        /// Wrapper for a command handler: it awaits Save and drops its bool result.
        /// </summary>
        protected virtual async void SaveAsync(object parameter) {
            await this.Save(parameter);
        }

        /// <summary>
        /// Builds a child Autofac scope in which the SOAP handlers, SoapManager and
        /// ApiDrivesProvider are single per scope and are resolved against tempConfig and its own
        /// credentials, not the app's. The caller receives the scope and must dispose it when done.
        /// </summary>
        ILifetimeScope RunWithTempConfig(Configuration tempConfig) {
            // A new Messenger rather than a shared one, so messages sent by the credentials
            // provider inside this scope stay within it.
            Messenger messenger = new Messenger();
            var _creds = new CredentialsProvider(tempConfig, messenger);
            var child = _resolver.BeginLifetimeScope(
                                    c => {
                                        c.RegisterType<AdSoapHandler>().SingleInstance();
                                        c.RegisterType<ShareSoapHandler>().SingleInstance();
                                        c.RegisterType<SoapManager>().SingleInstance();
                                        c.RegisterHttpFactory();
                                        c.RegisterInstance<Configuration>(tempConfig);
                                        c.RegisterInstance(_creds).As<DorviVio.Desktop.ApiClient.Interface.ICredentialsStore>();
                                        c.RegisterInstance(messenger).As<IMessenger>();
                                        c.RegisterType<ApiDrivesProvider>().SingleInstance();
                                    });
            return child;
        }

        /// <summary>
        /// Returns true only when every check passed, including the user agreeing to a cache reset
        /// when one is needed; an error from StoreSettings is shown but leaves the result true.
        /// </summary>
        protected virtual async Task<bool> Save(object parameter) {
            return await Task.Run(() => {
                var validPass = true;
                string validationMessage = null;

                // The typed settings are signed in to first (SignIn), in a progress window on the UI
                // dispatcher; a refused sign-in ends the save here, and nothing is stored.
                var dispatcher = view.Window.Dispatcher;
                // Validate is called first and short-circuits, so a field error never opens the
                // sign-in window. The worker thread blocks on .Result until the window's task
                // ends.
                if (!Validate() || !dispatcher.Invoke(() => new ProgressWindow(true, view.Window).StartProgressTask<bool>(
                    DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringTestingSettings, dispatcher, parameter, null, SignIn, null)).Result) {
                    if (!string.IsNullOrEmpty(DorviVioError))
                        view.ShowMessageBox(DorviVioError, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // The settings are tried in a progress window started on the UI dispatcher while
                // this worker thread waits for the outcome, with a 30-second cap. Cancelling the
                // window or a failing test fails the check; a time-out alone does not.
                var result = dispatcher.Invoke(() => new ProgressWindow(true, view.Window).StartProgressTask<RefreshResult?>(
                    DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringTestingSettings, dispatcher, null, null,
                    (wnd, ct, p) => RefreshSettingsInternal(wnd, ct).Wait(TimeSpan.FromSeconds(30))
                        ? (ct.IsCancellationRequested ? RefreshResult.Canceled : RefreshResult.Success)
                        : RefreshResult.TimeOut,
                    null)).Result ?? RefreshResult.Failed;
                if (result == RefreshResult.Canceled) {
                    validPass = false;
                }

                if (!validPass || result == RefreshResult.Failed) {
                    validPass = false;

                    switch (result) {
                        case RefreshResult.Failed:
                            validationMessage = DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringErrorWSResponse;
                            break;
                        case RefreshResult.TimeOut:
                        case RefreshResult.Canceled:
                        default:
                            validationMessage = DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringErrorWSTestResponseError;
                            break;
                    }
                }

                Logger.Info($"Update start: {validPass}");

                Logger.Debug($"validPass: {validPass}");

                // The cache question is asked only after a passing test, so a bad server setting
                // never clears local data.
                if (validPass && IsCacheExists()) {
                    // A bool parameter means no questions are asked and the reset goes ahead;
                    // declining keeps the cache but sets validPass to false, so nothing is stored
                    // and Save returns false.
                    if (parameter is bool || view.ShowMessageBox(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringSyncConfirmResetCache, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes) {
                        Logger.Debug($"Resetting cache..");

                        // The cache is every file record of the local store.
                        this.DownloadsDb.RemoveFiles(f => true);
                    }
                    else {
                        validPass = false;
                    }
                }

                Logger.Debug($"validPass: {validPass}");

                // What was signed in to is stored and applied to the app's handlers (StoreSettings).
                if (validPass) {
                    var error = dispatcher.Invoke(() => new ProgressWindow(true, view.Window).StartProgressTask<string>(
                        DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringWaitingForServer, dispatcher, parameter, null, StoreSettings, null)).Result;
                    if (!string.IsNullOrEmpty(error))
                        view.ShowMessageBox(error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return validPass;
            });
        }

        /// <summary>
        /// The cache counts as present when the download store has any file record. Failing that,
        /// it counts as present when RootPath holds any top-level file that FSUtil.isFileHidden
        /// does not report as hidden; subfolders are not searched.
        /// </summary>
        bool IsCacheExists() {
            var rootPath = this.RootPath;

            var res = this.DownloadsDb.FilesCount() > 0;

            if (!res && !string.IsNullOrEmpty(rootPath) && Directory.Exists(rootPath)) {
                foreach (string path in Directory.GetFiles(rootPath, "*", SearchOption.TopDirectoryOnly)) {
                    if (!FSUtil.isFileHidden(path, "", true) || Directory.Exists(path)) {
                        return true;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// The settings window is closed before the refresh starts, so the progress window is
        /// created without an owner.
        /// </summary>
        private async void RefreshSettings(object parameter) {
            view.Window.Close();

            // The refresh runs in a progress window; its outcome decides what is shown next. The
            // window ends the wait after the same 30 seconds as the settings test.
            var dispatcher = Application.Current.Dispatcher;
            var progressWindow = new ProgressWindow(true);
            // Starts as Failed, so if the progress window ends without running the lambda, the
            // default case below uses whatever text the window returned.
            RefreshResult refreshResult = RefreshResult.Failed;
            var result = await progressWindow.StartProgressTask(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringWaitingForServer, dispatcher, parameter, null,
                (wnd, ct, p) => {
                    // The delegate runs on its own task so that the 30-second Wait can give up on
                    // it; after a time-out the delegate keeps running, but its result is ignored.
                    var refresh = Task.Run(() => this.RefreshSettingsDelegate(wnd, ct, p));
                    if (!refresh.Wait(TimeSpan.FromSeconds(30))) {
                        refreshResult = RefreshResult.TimeOut;
                        return null;
                    }

                    refreshResult = ct.IsCancellationRequested ? RefreshResult.Canceled : RefreshResult.Success;
                    return refresh.Result;
                }, null);

            {
                string description = null;

                switch (refreshResult) {
                    case RefreshResult.Canceled:
                        if (parameter is bool || view.ShowMessageBox(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringSyncCanceledByUser, MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.Yes) {
                            Application.Current.Shutdown();
                        }
                        break;

                    case RefreshResult.TimeOut:
                        description = DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringSyncNetworkFisable;
                        break;

                    default:
                        // RefreshSettingsDelegate returns null on success, so on a successful
                        // refresh no message is built here.
                        description = result;
                        break;
                }

                if (!string.IsNullOrEmpty(description) && view.ShowMessageBox(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringErrorBlocked + "\n\n" + description + "\n\n" + DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringCleanExit, MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.Yes) {
                    Application.Current.Shutdown();
                }
            }

            if (view.Window != null && view.Window.DialogResult != true) {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Runs the two refreshes in order on a pool thread. The token only keeps the task from
        /// starting if cancellation was already requested; it does not stop either refresh once it
        /// is running.
        /// </summary>
        private async Task RefreshSettingsInternal(GalsaRio.Common.Wpf.Utils.ProgressWindow progressWindow, CancellationToken ct) {
            await Task.Run(() => {
                RefreshRegularStoragesAndSettings();
                RefreshSharedStorages();
            },
            ct);
        }

        /// <summary>
        /// Returns null on success, or the exception's message on failure; every exception is
        /// caught and logged, so callers see failure only as a non-null string.
        /// </summary>
        public string RefreshSettingsDelegate(Window window, CancellationToken ct, Object parameter) {
            string res = null;

            try {
                // The last-retrieval time is set to DateTime.MinValue and saved before anything is
                // fetched, so the stored state no longer holds the time of the previous retrieval,
                // even if the refresh below fails.
                SyncStateSettings.Instance.LastConfigRetrieval = DateTime.MinValue;
                SyncStateSettings.Save();

                SoapManager.Instance.ResetBlockLogin();

                RefreshRegularStoragesAndSettings();

                RefreshSharedStorages();
            }
            catch (Exception e) {
                Logger.Debug("ex: {0}, ex.inner: {1}", e.GetType().Name, e.InnerException?.GetType().Name ?? "<null>");

                if (e is AggregateException) {
                    var ae = e as AggregateException;

                    // Only a SoapHandlerException wrapped directly as the AggregateException's
                    // InnerException is examined; for these two error codes the share handler's
                    // token is reset and the TLS error flag is set before the error is logged.
                    var her = ae.InnerException as DorviVio.Windows.Common.Exceptions.SoapHandlerException;
                    if (her != null) {
                        if (her.ErrorCode == -10007 || her.ErrorCode == -10008) {
                            ShareSoapHandler.Instance.ResetToken();
                            ShareSoapHandler.Instance.SetTlsProtocolErrorThrownLastTime();
                        }
                    }
                }

                Logger.Error(e);

                res = ExceptionUtil.GetExceptionMessage(e);
            }

            return res;
        }

        /// <summary>
        /// Blocks the calling thread until RefreshSharedStoragesTask raises Finished, checking once
        /// a second; when _fileActivityHandler is null it returns at once and nothing is refreshed.
        /// </summary>
        private void RefreshSharedStorages() {
            if (_fileActivityHandler != null) {
                var isProcessed = false;

                var timerItem = new FileActivityTimerItem(typeof(RefreshSharedStoragesTask));

                timerItem.Finished += (item) => {
                    isProcessed = true;
                };

                // The task is resolved from the container with the timer item passed as its
                // FileActivityItem, and ProcessMain runs on the thread pool; the Finished handler
                // is attached before that, so a completion cannot be missed.
                Task.Run((_resolver.Resolve(
                                timerItem.TaskType,
                                new TypedParameter(typeof(FileActivityItem), timerItem)) as FileActivityTask).ProcessMain);

                while (!isProcessed) {
                    Task.Delay(1000).Wait();
                }
            }
        }

        /// <summary>
        /// Same pattern as RefreshSharedStorages, but it runs AutoProvisionTask with
        /// IsReloadSettings set, so the settings are reloaded along with the regular storages.
        /// </summary>
        public void RefreshRegularStoragesAndSettings() {
            if (_fileActivityHandler != null) {
                var isProcessed = false;

                var timerItem = new FileActivityTimerItem(typeof(AutoProvisionTask));
                timerItem.Parameters = new AutoProvisionItemParameters() {
                    IsReloadSettings = true
                };

                timerItem.Finished += (item) => {
                    isProcessed = true;
                };

                Task.Run((_resolver.Resolve(
                                timerItem.TaskType,
                                new TypedParameter(typeof(FileActivityItem), timerItem)) as FileActivityTask).ProcessMain);

                while (!isProcessed) {
                    Task.Delay(1000).Wait();
                }
            }
        }

        /// <summary>
        /// Checks all five fields rather than stopping at the first error, and raises ErrorsChanged
        /// for each failing one so that the bound controls ask GetErrors again and show every
        /// message at once.
        /// </summary>
        bool Validate() {
            {
                // PwdFakeField is the name checked for the password; GetErrors treats it and
                // Password alike.
                var propertyInfos = new List<String>() { "Url", "Username", "PwdFakeField", "ProxyUrl", "HomeFolderPath" };

                var validateRes = true;

                foreach (var propertyInfo in propertyInfos) {
                    var errors = GetErrors(propertyInfo);

                    if (errors != null && errors.Cast<string>().Count() > 0) {
                        validateRes = false;
                        ErrorsChanged?.Invoke(this, new System.ComponentModel.DataErrorsChangedEventArgs(propertyInfo));
                    }
                }

                return validateRes;
            }
        }

        /// <summary>
        /// Always returns a list, which is empty when the field is valid or the name is not one
        /// handled here.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName) {
            var errors = new List<String>();

            if ("Url".Equals(propertyName)) {
                var url = Url?.Trim() ?? "";
                if (String.IsNullOrEmpty(url)) {
                    errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyWSURL);
                }
                else {
                    try {
                        var uri = new System.Uri(url);
                        var scheme = uri.Scheme.ToLower();
                        if (scheme != "http" && scheme != "https") {
                            errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyWSURL);
                        }
                    }
                    catch {
                        errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyWSURL);
                    }
                }
            }
            else if ("Username".Equals(propertyName)) {
                var username = Username?.Trim() ?? "";
                // With IsSSO set, an empty user name and an empty password are both accepted.
                if (!IsSSO && String.IsNullOrEmpty(username)) {
                    errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyWSUserName);
                }
            }
            else if ("Password".Equals(propertyName) || "PwdFakeField".Equals(propertyName)) {
                // Unlike the other fields, the password is not trimmed, so a password made only of
                // spaces passes.
                var password = Password ?? "";
                if (!IsSSO && String.IsNullOrEmpty(password)) {
                    errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyWSPassword);
                }
            }
            else if ("ProxyUrl".Equals(propertyName) && ProxyTypeIndex == 2) {
                var proxyUrl = ProxyUrl?.Trim() ?? "";
                if (String.IsNullOrEmpty(proxyUrl)) {
                    errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyProxyURL);
                }
                else {
                    try {
                        var uri = new System.Uri(proxyUrl);
                        var scheme = uri.Scheme.ToLower();
                        if (scheme != "http" && scheme != "https") {
                            errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyProxyURL);
                        }
                    }
                    catch {
                        errors.Add(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.StringEmptyProxyURL);
                    }
                }
            }

            return errors;
        }
    }
}
