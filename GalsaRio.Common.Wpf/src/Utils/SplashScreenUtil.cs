/*
 * Shows a splash window on its own STA thread, which runs its own dispatcher loop, and closes it
 * either on request or after a ten-second timer. ShowSplashScreen starts that thread, which
 * creates the window, starts the timer task and then pumps messages. CloseWindowSafe cancels the
 * timer, closes the window on its dispatcher and ends the thread. The window and the cancellation
 * source are shared across threads.
 */
using DorviVio.Desktop.UI.Core;
using GalsaRio.Log;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace GalsaRio.Common.Wpf.Utils
{
    public class SplashScreenUtil
    {
        private static readonly TimeSpan AUTO_CLOSE_DELAY = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Created on the splash thread; stays null until then and is reset to null if startup
        /// fails.
        /// </summary>
        private Window splashWindow;

        private Type splashWindowType;
        private CancellationTokenSource autoCloseCancellationToken;

        public static SplashScreenUtil ShowSplashScreen(Type splashWindowType)
        {
            var splashScreenUtil = new SplashScreenUtil
            {
                splashWindowType = splashWindowType,
            };

            var thread = new Thread(splashScreenUtil.ThreadStartingPoint);

            // WPF windows need an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Returns at once, so the window may not exist yet; CloseWindowSafe then does nothing.
            return splashScreenUtil;
        }


        public void CloseWindowSafe()
        {
            // Visibility is read on the window's own dispatcher because the window belongs to the
            // splash thread.
            if (splashWindow == null || !splashWindow.Dispatcher.Invoke(() => splashWindow.Visibility == Visibility.Visible))
            {
                return;
            }
            // Stops the timer, so AutoCloseSplashScreen logs the cancellation instead of closing
            // the window again.
            autoCloseCancellationToken.Cancel();

            if (splashWindow.Dispatcher.CheckAccess())
            {
                splashWindow.Close();
            }
            else
            {
                splashWindow.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)splashWindow.Close);
            }

            splashWindow.Dispatcher.Thread.Abort();
        }

        private async void AutoCloseSplashScreen()
        {
            // Cancelling the token makes the await throw TaskCanceledException.
            var closeTaskDelay = Task.Delay(AUTO_CLOSE_DELAY, autoCloseCancellationToken.Token);
            try
            {
                await closeTaskDelay;
                Logger.Info("Close should happen now");
                splashWindow.Dispatcher.Invoke(() => splashWindow.Close());
                // Ends Dispatcher.Run on the splash thread, letting that thread finish.
                splashWindow.Dispatcher.InvokeShutdown();
                Logger.Info("Close should happened now");
            }
            catch (TaskCanceledException tce)
            {
                Logger.Info("Auto Close Canceled!");
            }
        }

        private void ThreadStartingPoint()
        {
            try
            {
                if (splashWindowType != null)
                {
                    splashWindow = (Window)Activator.CreateInstance(splashWindowType);
                    splashWindow.Show();

                    splashWindow.BringToUser();
                    Logger.Debug(" +++++ Application Dispatcher - {0}, Thread - {1}, State - {2}", Application.Current.Dispatcher,
                        Application.Current.Dispatcher?.Thread, Application.Current.Dispatcher?.Thread?.ThreadState);
                    // Created before the timer task starts, which reads its token.
                    autoCloseCancellationToken = new CancellationTokenSource();
                    Task.Run(AutoCloseSplashScreen, autoCloseCancellationToken.Token);
                    // Blocks here, pumping messages for the splash window until its dispatcher
                    // shuts down.
                    System.Windows.Threading.Dispatcher.Run();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                try
                {
                    if (splashWindow != null)
                    {
                        splashWindow.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }

                splashWindow = null;
            }
        }
    }
}
