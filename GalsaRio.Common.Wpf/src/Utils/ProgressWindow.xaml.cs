/*
 * Modal progress dialog that runs a work delegate on a thread-pool thread. The window itself is
 * shown with ShowDialog through the supplied dispatcher. StartProgressTask runs beforeStart
 * synchronously on that dispatcher, then queues ShowDialog, then runs the work with a cancellation
 * token. That token is cancelled when the dialog returns false, either from Cancel or from a
 * confirmed user close. afterFinish always runs on the dispatcher, and Finish then closes the
 * dialog with true. The Set* and Update methods can be called from the worker, because each one
 * re-invokes itself on the window's dispatcher. Window_Closing blocks or confirms closes that do
 * not come with a DialogResult.
 */
using Microsoft.Extensions.Logging;
using PostSharp.Patterns.Diagnostics;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace GalsaRio.Common.Wpf.Utils
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    [Log(AttributeExclude = true)]
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Static, so one logger is shared by all instances.
        /// </summary>
        private static ILogger<ProgressWindow> Logger = GalsaRio.Log.Logger.GetLogger<ProgressWindow>();

        /// <summary>
        /// Replaced on each StartProgressTask call; the work delegate only sees cancellation if it
        /// observes the token it was handed.
        /// </summary>
        private CancellationTokenSource f_cancellationTokenSource;

        /// <summary>
        /// When true, exceptions from the work delegate are also shown in a message box after being
        /// logged.
        /// </summary>
        public bool IsShowErrorMessageBox { get; set; }

        public ProgressWindow()
        {
            InitializeComponent();
            pbProgress.Value = 0;
        }

        /// <summary>
        /// An explicit owner wins. Otherwise, if isSetParent is set, the application's windows are
        /// scanned from the last index backwards. The first one that is neither this window nor of
        /// type AdornerLayerWindow becomes the owner.
        /// </summary>
        public ProgressWindow(bool isSetParent, Window owner = null) : this()
        {
            if (owner != null)
            {
                Owner = owner;
            }
            else
            {
                if (isSetParent)
                {
                    var windows = System.Windows.Application.Current?.Windows;
                    if (windows?.Count > 0)
                    {
                        for (int i = windows.Count - 1; i >= 0; i--)
                        {
                            var w = windows[i];
                            if (w != this && !w.GetType().Name.Equals("AdornerLayerWindow"))
                            {
                                Owner = w;
                                break;
                            }
                        }
                    }
                }
            }
        }

        public async Task<T> StartProgressTask<T>(string caption, Dispatcher dispatcher,
            object parameter, Action<ProgressWindow, object> beforeStart,
            Func<ProgressWindow, CancellationToken, object, T> task,
            Action<ProgressWindow, object> afterFinish)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Title = caption;
            }
            // A fresh source per call, so cancelling one run does not affect a later run.
            f_cancellationTokenSource = new CancellationTokenSource();
            T taskRes = default(T);
            try
            {
                taskRes = await Task.Run(() =>
                {
                    T res = default(T);
                    try
                    {
                        if (beforeStart != null)
                        {
                            // Invoke blocks the worker until beforeStart returns, so setup is done
                            // before the dialog appears and before the work starts.
                            dispatcher.Invoke(() =>
                            {
                                beforeStart(this, parameter);
                            });
                        }
                        // Not awaited, because ShowDialog blocks the dispatcher until the dialog
                        // closes. The worker continues straight into the task while the dialog is
                        // open. A false result cancels the token.
                        dispatcher.InvokeAsync(() =>
                        {
                            if (ShowDialog() == false)
                            {
                                f_cancellationTokenSource.Cancel();
                            }
                        });
                        if (task != null)
                        {
                            res = task(this, f_cancellationTokenSource.Token, parameter);
                            // Covers a T that can hold a task, for example T = object with a
                            // delegate that returns a Task<object>. The worker blocks on it and
                            // unwraps the result, so callers get the value and not the task.
                            if (res is Task<T>)
                            {
                                Task<T> t = res as Task<T>;
                                if (!t.IsCompleted)
                                {
                                    t.Wait();
                                }
                                res = t.Result;
                            }
                        }
                        else
                        {
                            res = default(T);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only one level is unwrapped, which exposes the real error behind t.Wait
                        // or a reflection call.
                        if (ex is AggregateException ||
                            ex is System.Reflection.TargetInvocationException)
                        {
                            ex = ex.InnerException;
                        }
                        Logger.LogError(ex, string.Empty);
                        if (IsShowErrorMessageBox)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    }
                    finally
                    {
                        // Runs on success, failure and cancellation alike, and is marshalled to
                        // the dispatcher synchronously before the worker returns.
                        if (afterFinish != null)
                        {
                            dispatcher.Invoke(() =>
                            {
                                afterFinish(this, parameter);
                            });
                        }
                    }
                    // After an exception this stays default(T), so callers cannot tell a failure
                    // from a default result.
                    return res;
                });
            }
            catch(Exception ex)
            {
                Logger.LogError(ex, string.Empty);
            }
            // If the dialog is still showing (it was not cancelled), Finish closes it with
            // DialogResult true.
            if(Visibility == Visibility.Visible)
            {
                Finish();
            }
            return taskRes;
        }
        
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Finish and Cancel set DialogResult before closing, so they pass through. Only the
            // Cancel button or the window's close command reach the logic below.
            if(!DialogResult.HasValue)
            {
                if (!btnCancel.IsEnabled)
                {
                    // With cancellation disabled, the window cannot be closed by the user at all.
                    e.Cancel = true;
                    return;
                }
                // This close is always refused. The confirmation is asked after a 10 ms delay on
                // the UI synchronization context, outside the Closing handler. Answering Yes sets
                // DialogResult to false, which closes the window again with a value and cancels
                // the token.
                Task.Delay(TimeSpan.FromMilliseconds(10))
                    .ContinueWith((t) =>
                    {
                        if (MessageBox.Show(this, "Are you sure to cancel ?", "Warning",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            DialogResult = false;
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                e.Cancel = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Goes through Window_Closing, so the user is asked to confirm.
            Close();
        }

        /// <summary>
        /// Safe to call from the worker thread: off the UI thread it re-invokes itself through
        /// Dispatcher.Invoke and returns. Errors from that hop are swallowed silently, while errors
        /// on the UI thread are logged as warnings. The other setters below follow the same
        /// pattern.
        /// </summary>
        public void SetMessage(string Msg)
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    try
                    {
                        Dispatcher.Invoke(new Action<string>(SetMessage), Msg);
                    }
                    catch
                    {
                    }
                    return;
                }
                tbInfo.Text = Msg;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, string.Empty);
            }
        }

        public void SetCancellable(bool isCancellable)
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    try
                    {
                        Dispatcher.Invoke(new Action<bool>(SetCancellable), isCancellable);
                    }
                    catch
                    {
                    }
                    return;
                }
                // Disabling also collapses the button, and it makes Window_Closing refuse every
                // user close.
                btnCancel.IsEnabled = isCancellable;
                btnCancel.Visibility = btnCancel.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, string.Empty);
            }
        }

        public void SetProgressMode(bool isIndeterminate)
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    try
                    {
                        Dispatcher.Invoke(new Action<bool>(SetProgressMode), isIndeterminate);
                    }
                    catch
                    {
                    }
                    return;
                }
                // In indeterminate mode the bar animates continuously and ignores Value.
                pbProgress.IsIndeterminate = isIndeterminate;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, string.Empty);
            }
        }

        public void UpdateProgressBar(int Max, int Value)
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    try
                    {
                        Dispatcher.Invoke(new Action<int, int>(UpdateProgressBar), Max, Value);
                    }
                    catch
                    {
                    }
                    return;
                }
                // Value is clamped to Max. Values below Minimum leave the bar where it was, and
                // only Maximum is updated. Example: Max 100, Value 150 shows 100; Value -1 with
                // Minimum 0 keeps the old position.
                int Val = Value;
                if (Val > Max) Val = Max;
                pbProgress.Maximum = Max;
                if(Value >= pbProgress.Minimum)
                {
                    pbProgress.Value = Val;
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, string.Empty);
            }
        }

        public void Finish()
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    try
                    {
                        Dispatcher.Invoke(new Action(Finish));
                    }
                    catch
                    {
                    }
                    return;
                }
                try
                {
                    // Setting DialogResult closes the dialog and makes ShowDialog return true.
                    DialogResult = true;
                }
                catch (InvalidOperationException)
                {
                    //Dialog not showed
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, string.Empty);
            }
        }

        /// <summary>
        /// DialogResult false makes ShowDialog return false, which cancels the running task's
        /// token. If the window is not showing as a dialog, the resulting exception is logged as a
        /// warning.
        /// </summary>
        public void Cancel()
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    try
                    {
                        Dispatcher.Invoke(new Action(Cancel));
                    }
                    catch
                    {
                    }
                    return;
                }
                DialogResult = false;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, string.Empty);
            }
        }
    }
}
