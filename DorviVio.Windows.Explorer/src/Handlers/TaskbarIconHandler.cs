/*
 * Owns the system tray icon. It builds the icon from application resources and binds a
 * TaskbarIconState as its data context. It then keeps the icon image, tooltip and view-model flags
 * in step with messenger messages, marshalling to the UI dispatcher before it touches the icon or
 * the view model. Update notices and login errors go either to a notification message, when
 * notifications are supported, or to a balloon tip. The balloon's BalloonInfo is kept in the
 * icon's Tag, so mouse-over and click handlers can act on it; it is cleared when the balloon
 * closes. lastError suppresses repeats of the same error text, and isApplicationCriticalError
 * changes how mouse-over and clicks behave.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DorviVio.Windows.Explorer.Exceptions.App;
using DorviVio.Windows.Explorer.Extensions;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Messages.App;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.ViewModel.TaskbarIcon;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Sync.Messages;
using Hardcodet.Wpf.TaskbarNotification;
using GalsaRio.Common.Config;
using GalsaRio.Common.Errors;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Models;
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Explorer.Handlers
{
    using Constants = DorviVio.Windows.Common.Constants;

    public class TaskbarIconHandler
    {
        #region Static

        static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These are static, so every instance shares them. Each CreateTaskbarIcon call overwrites
        /// them from the resources of the app passed in.
        /// </summary>
        static ImageSource _iconSuccess = null;
        static ImageSource _iconProcessing = null;
        static ImageSource _iconDisconnect = null;

        #endregion

        #region Field

        private Dispatcher _uiDispatcher;
        private SoapManager _soapManager;
        private NotificationsHandler _notificationsHandler;
        private IMessenger _messenger;

        private TaskbarIcon taskBarIcon;
        /// <summary>
        /// Read from the icon's DataContext on every access. It is null until CreateTaskbarIcon
        /// sets the DataContext, and null if the DataContext is not a TaskbarIconState.
        /// </summary>
        private TaskbarIconState viewModel
        {
            get { return taskBarIcon.DataContext as TaskbarIconState; }
        }

        /// <summary>
        /// Used as the tooltip prefix that SetTrayIconText always keeps.
        /// </summary>
        private string instanceTitle;

        /// <summary>
        /// Only ever set to true, by an ApplicationStartException; nothing here clears it. Once
        /// set, mouse-over shows the fixed critical-error balloon and balloon clicks do nothing.
        /// </summary>
        private bool isApplicationCriticalError = false;
        /// <summary>
        /// Holds the message text of the last exception handled. It starts null, so the first error
        /// always gets through.
        /// </summary>
        string lastError;

        #endregion Field

        #region Constructor

        public TaskbarIconHandler(App app, TaskbarIconState taskbarIconState, IMessenger messenger, Dispatcher dispatcher, SoapManager soapManager, NotificationsHandler notificationsHandler)
        {
            instanceTitle = app.InstanceTitle;
            _uiDispatcher = dispatcher;
            _soapManager = soapManager;
            _notificationsHandler = notificationsHandler;
            _messenger = messenger;
            // Copied before the icon is created, so the bound view model has the initial state
            // from the start.
            taskbarIconState.IsInitialized = app.IsInitialized;

            // The icon and its data context must exist before the handlers are registered, because
            // the handlers dereference taskBarIcon and viewModel.
            CreateTaskbarIcon(app, taskbarIconState);

            messenger.Register<ApplicationExitMessage>(this, ApplicationExitMessageHandler);
            messenger.Register<SyncStatusMessage>(this, SyncStatusMessageHandler);
            messenger.Register<AppInitializingStateChanged>(this, AppInitializingStateChangedHandler);
            messenger.Register<PolicySettingsUpdatedMessage>(this, PolicySettingsUpdatedMessageHandler);
            messenger.Register<ConflictFilesChangedMessage>(this, ConflictFilesChangedMessageHandler);
            // With the messages derived from it: 006's ProcessErrorMessage, which the sync's tasks send.
            messenger.Register<ProcessExceptionMessage>(this, true, ProcessExceptionMessageHandler);
            // A PC off the domain while AD is in use (the connection check's first notice): the
            // settings error that check sends on its later runs.
            messenger.Register<ADConnectionErrorMessage>(this, m =>
            {
                if (!m.IsPcJoined)
                    ProcessExceptionMessageHandler(new ProcessExceptionMessage { Source = this, Exception = new LoginErrorShowSettingsException(DorviVio.Windows.Common.LocaleStrings.Instance.PCNotJoinedToDomain) });
            });
            messenger.Register<UpdateAvailableMessage>(this, UpdateAvailableMessageHandler);
            messenger.Register<ShareLoginResultMessage>(this, ShareLoginResultMessageHandler);
            messenger.Register<NotificationActionMessage>(this, NotificationActionMessageHandler);
            messenger.Register<ApiVersionChangedMessage>(this, ApiVersionChangedMessageHandler);

            //async to reduce the startup time
            Task.Run(() =>
            {
                // Runs on a thread-pool thread. The constructor does not wait for the returned
                // task, and nothing observes its exceptions.
                Initialize(app);
            });
        }

        private void ApiVersionChangedMessageHandler(ApiVersionChangedMessage message)
        {
            SettingsBase<Configuration>.Instance.UpdateSettings(c =>
            {
                // The version is stored in its ToString form in the user settings.
                c.UserSettings.ApiVersion = message.Version.ToString();
                return true;
            })
                ;
        }

        private void NotificationActionMessageHandler(NotificationActionMessage obj)
        {
            // Only the "ShowSettings" action is handled, and other actions are ignored. It is the
            // DefaultAction given to login-error notifications further down, so clicking such a
            // notification opens the user settings page.
            if ("ShowSettings".Equals(obj.Action))
            {
                // Dispatched because the command opens UI while the message may arrive on another
                // thread.
                _uiDispatcher.InvokeAsync(() =>
                {
                    viewModel.ShowSettingsCommand.Execute(SettingsWindowPage.UserSettings);
                });
            }
        }

        private void Initialize(App app)
        {
            BitmapUtil.SaveToProfile(app.Resources["ToastDownload"] as BitmapImage);
            BitmapUtil.SaveToProfile(app.Resources["ToastDismiss"] as BitmapImage);
            BitmapUtil.SaveToProfile(app.Resources["ToastSnooze"] as BitmapImage);
            BitmapUtil.SaveToProfile(app.Resources["ToastError"] as BitmapImage);
        }


        /// <summary>
        /// 通知到可升级的Explorer版
        /// </summary>
        /// <param name="message"></param>
        private void UpdateAvailableMessageHandler(UpdateAvailableMessage message)
        {
            //2. 如果要升级的版本号大于当前版本
            if (message.Version > Constants.APP_VERSION)//此为数字类型， compareTo对"3.0.0.3" > "3.00.03"（通过字符串来比较大小）的比较会得出错误结论
            {
                //3. 如果能通知到力本机， 则直接通知到力本机的右下角
                if (_notificationsHandler.IsNotificationSupported)
                {
                    // Sent at Notify level through the messenger rather than shown directly. The
                    // download image path points into the profile images folder.
                    var notification = new NotificationModel
                    {
                        Title = LocaleStrings.Instance.UpdateAvailableTitle,
                        Content = string.Format(Constants.ProductVersionTemplate, message.Version),
                        SnoozeIntervals = { 60, 240, 1440 },
                        Actions = { new NotificationActionModel() { Action = "downloadUpdate", Title = "Download", ImageUri = Path.Combine(GalsaRio.Common.Constants.ProfileImagesPath, "download.png") } },
                        IsShowDismiss = true,
                    };
                    _messenger.Send(new NotificationMessage(NotificationLevel.Notify, notification));
                }
                //4. 如果不能通知到力本机， 则借助系统提示的方式，来提示
                else
                {
                    // The title set here is what the balloon-click handler compares against to
                    // open the About page instead of the settings.
                    ShowBalloonTip(new BalloonInfo()
                    {
                        Delay = 10000,
                        Title = LocaleStrings.Instance.UpdateAvailableTitle,
                        Message = string.Format(Constants.ProductVersionTemplate, message.Version),
                        Icon = GalsaRio.Common.Errors.BalloonIcon.Info
                    });
                }
            }
        }

        /// <summary>
        /// 通知到启动异常并退出的Explorer版
        /// </summary>
        /// <param name="message"></param>
        private void ProcessExceptionMessageHandler(ProcessExceptionMessage message)
        {
            if (message.Exception is ApplicationStartException)
            {
                // Set before the duplicate check, so a repeated startup error still sets the flag.
                isApplicationCriticalError = true;
            }

            // Only a change of text is handled. For example, errors A, A, B, A are handled as A,
            // B, A. lastError is updated for every exception type, so an exception that shows
            // nothing still resets the repeat check.
            if (!message.Exception.Message.Equals(lastError))
            {
                // Only LoginErrorShowSettingsException, and types derived from it, produce a
                // notification or balloon. Other exceptions just update lastError.
                LoginErrorShowSettingsException ex = message.Exception as LoginErrorShowSettingsException;
                if (ex != null)
                {
                    if (_notificationsHandler.IsNotificationSupported)
                    {
                        var notification = new NotificationModel
                        {
                            Title = LocaleStrings.Instance.ApplicationCriticalErrorTitle,
                            Content = ex.Message,
                            DefaultAction = "ShowSettings",
                        };
                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, notification));
                    }
                    else
                    {
                        // The Error block carries IsShowSettings, so clicking this balloon can
                        // open the user settings page through the click handler.
                        ShowBalloonTip(new BalloonInfo()
                        {
                            Delay = 30000,
                            Title = LocaleStrings.Instance.ApplicationCriticalErrorTitle,
                            Message = ex.Message,
                            Error = new GalsaRio.Common.Errors.ErrorInfo
                            {
                                Message = ex.Message,
                                IsShowSettings = ex.IsShowSettings,
                            },
                            Icon = GalsaRio.Common.Errors.BalloonIcon.Error
                        });
                    }
                }
                lastError = message.Exception.Message;
            }
        }

        /// <summary>
        /// 通知图标的右下角菜单中，点开的【冲突 reoslve conflict】菜单
        /// </summary>
        /// <param name="message"></param>
        private void ConflictFilesChangedMessageHandler(ConflictFilesChangedMessage message)
        {
            viewModel.ConflictsCount = message.NewCount;
        }

        private void ApplicationExitMessageHandler(ApplicationExitMessage a)
        {
            try
            {
                // The null check covers an exit message that arrives before the icon exists. Any
                // exception from hiding the icon is logged rather than thrown.
                if (taskBarIcon!=null)
                    taskBarIcon.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void SyncStatusMessageHandler(SyncStatusMessage message)
        {
            // The view-model flags are set before UpdateTrayIcon, because UpdateTrayIcon reads
            // IsSyncing to choose the icon and tooltip.
            _uiDispatcher.InvokeAsync(
                () =>
                {
                    viewModel.IsSyncing = message.IsSyncing;
                    viewModel.IsSyncEnabled = !message.IsPaused;
                    UpdateTrayIcon();
                });
        }

        private void ShareLoginResultMessageHandler(ShareLoginResultMessage message)
        {
            // The icon is refreshed on every login result, whether or not the login failed.
            _uiDispatcher.InvokeAsync(UpdateTrayIcon);

            //如果用户名密码错误，或是...客户端应该用showMessage的方式通知到户（而不是气泡通知)，以引起他的注意，让其去改变配置
            if (_soapManager.IsAdLoginBlocked || _soapManager.IsLoginBlocked || message.IsPasswordInvalid || message.IsUsernameInvalid || message.IsWsUrlInvalid || _soapManager.IsUserMustChangePassword)
            {
                // The exception is handed straight to ProcessExceptionMessageHandler rather than
                // sent through the messenger, but the repeat check still applies. As a result, the
                // same LoginErrorMessage on repeated login results is shown only once.
                LoginErrorShowSettingsException ex = new LoginErrorShowSettingsException(_soapManager.LoginErrorMessage);
                GalsaRio.Common.Messages.ProcessExceptionMessage exceptionMessage = new GalsaRio.Common.Messages.ProcessExceptionMessage()
                {
                    Exception = ex,
                    Source = this
                };
                ProcessExceptionMessageHandler(exceptionMessage);
            }
        }
        #endregion Methods

        #region Other

        private void AppInitializingStateChangedHandler(AppInitializingStateChanged message)
        {
            _uiDispatcher.InvokeAsync(() =>
            {
                // The lambda returns the assigned value, so InvokeAsync uses its value-returning
                // overload. Only the assignment matters.
                return viewModel.IsInitialized = message.IsInitialized;
            });
        }

        private void PolicySettingsUpdatedMessageHandler(PolicySettingsUpdatedMessage message)
        {
            _uiDispatcher.InvokeAsync(() =>
            {
                // A null Settings object, or a null DesktopSync value, turns desktop sync off in
                // the view model.
                bool isDesktopSyncEnabled = viewModel.IsDesktopSyncEnabled = message.Settings?.DesktopSync ?? false;
                return isDesktopSyncEnabled;
            });
        }
        #endregion Other

        #region Install Handlers
        private void CreateTaskbarIcon(App app, TaskbarIconState taskbarIconState)
        {
            // The icons are fetched with as, so a missing or differently typed resource leaves the
            // icon null.
            _iconSuccess = app.Resources["SyncSuccessIcon"] as ImageSource;
            _iconProcessing = app.Resources["SyncProcessingIcon"] as ImageSource;
            _iconDisconnect = app.Resources["SyncDisconnectIcon"] as ImageSource;
            taskBarIcon = new TaskbarIcon();
            taskBarIcon.IconSource = _iconSuccess;
            taskBarIcon.Visibility = Visibility.Visible;
            // A direct cast, so a TaskbarIconMenu resource of another type throws here, during
            // construction.
            taskBarIcon.ContextMenu = (System.Windows.Controls.ContextMenu)app.Resources["TaskbarIconMenu"];
            taskBarIcon.ToolTipText = instanceTitle;
            taskBarIcon.TrayBalloonTipClicked += TaskBarIcon_TrayBalloonTipClicked;
            taskBarIcon.TrayBalloonTipShown += TaskBarIcon_TrayBalloonTipShown;
            taskBarIcon.TrayBalloonTipClosed += TaskBarIcon_TrayBalloonTipClosed;
            taskBarIcon.TrayRightMouseDown += TaskBarIcon_TrayRightMouseDown;
            taskBarIcon.TrayMouseMove += TaskBarIcon_TrayMouseMove;
            taskBarIcon.DataContext = taskbarIconState;
            // Double-clicking the icon runs the state's command for opening a new main window.
            taskBarIcon.DoubleClickCommand = taskbarIconState.NewMainWindowCommand;
        }

        private void TaskBarIcon_TrayBalloonTipShown(object sender, RoutedEventArgs e)
        {
        }

        private void TaskBarIcon_TrayMouseMove(object sender, RoutedEventArgs e)
        {
            // A non-null Tag means a balloon from ShowBalloonTip is still up. It is cleared on
            // close or after a click, so moving the mouse does not stack balloons.
            if (taskBarIcon.Tag != null)
            {
                return;
            }
            // While the critical flag is set, every mouse move with no balloon up re-shows the
            // fixed critical-error balloon.
            if (isApplicationCriticalError)
            {
                ShowBalloonTip(new BalloonInfo()
                {
                    Delay = 30000,
                    Title = LocaleStrings.Instance.ApplicationCriticalErrorTitle,
                    Message = LocaleStrings.Instance.ApplicationCriticalError,
                    Icon = GalsaRio.Common.Errors.BalloonIcon.Error
                });
                return;
            }
            var balloon = GetLastErrorBalloon();
            if (balloon != null)
            {
                ShowBalloonTip(balloon);
            }
        }

        private BalloonInfo GetLastErrorBalloon()
        {
            return null;
        }

        private void TaskBarIcon_TrayRightMouseDown(object sender, RoutedEventArgs e)
        {
            // Diagnostics mode is on only if both left Ctrl and left Shift are held when the menu
            // is right-clicked. Otherwise each right-click turns it off.
            viewModel.IsDiagnostics = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift);
        }

        private void TaskBarIcon_TrayBalloonTipClosed(object sender, RoutedEventArgs e)
        {
            taskBarIcon.Tag = null;
        }

        private void TaskBarIcon_TrayBalloonTipClicked(object sender, RoutedEventArgs e)
        {
            // While the critical flag is set, clicks do nothing, and Tag is not cleared here; it
            // is left for the close handler.
            if (isApplicationCriticalError)
            {
                return;
            }
            BalloonInfo dataContext = taskBarIcon.Tag as BalloonInfo;
            try
            {
                // An update balloon is recognised by its title alone, so it opens the About page.
                if (dataContext.Title == LocaleStrings.Instance.UpdateAvailableTitle)
                {
                    viewModel.ShowSettingsCommand.Execute(SettingsWindowPage.About);
                }
                else
                {
                    // Conflict errors take priority over IsShowSettings. A balloon with neither
                    // flag opens nothing, but its Tag is still cleared.
                    if (dataContext?.Error?.IsConflict == true)
                    {
                        viewModel.ShowSettingsCommand.Execute(SettingsWindowPage.Conflicts);
                    }
                    else if (dataContext?.Error?.IsShowSettings == true)
                    {
                        viewModel.ShowSettingsCommand.Execute(SettingsWindowPage.UserSettings);
                    }
                }
                taskBarIcon.Tag = null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public void ShowBalloonTip(BalloonInfo balloonInfo)
        {
            _uiDispatcher.InvokeAsync(() =>
            {
                // Tag is set before the balloon is shown, so the shown, click and close handlers
                // can all read it.
                taskBarIcon.Tag = balloonInfo;
                taskBarIcon.ShowBalloonTip(balloonInfo.Title, balloonInfo.Message, balloonInfo.Icon.ToBalloonIcon());
            });
        }

        private void SetTrayIconText(string text)
        {
            // Text is appended after ". ", for example "App. X". Above 128 characters, the first
            // 125 are kept and "..." is added, giving exactly 128.
            string toolTipText = instanceTitle + (string.IsNullOrEmpty(text) ? "" : ". " + text);
            if (toolTipText.Length > 128)
            {
                toolTipText = toolTipText.Substring(0, 125) + "...";
            }
            // Only the assignment is dispatched. The string is built on the caller's thread.
            _uiDispatcher.InvokeAsync(() => taskBarIcon.ToolTipText = toolTipText);
        }

        private void SetTrayIcon(ImageSource icon)
        {
            _uiDispatcher.InvokeAsync(() => taskBarIcon.IconSource = icon);
        }

        private void UpdateTrayIcon()
        {
            // Syncing shows the processing icon. Otherwise the icon shows success when the app is
            // online and active, and disconnected when it is not.
            ImageSource statusIcon = _iconSuccess;
            if (viewModel.IsSyncing)
            {
                SetTrayIconText("Synchronization in process.");
                statusIcon = _iconProcessing;
            }
            else
            {
                // LastSyncTime is formatted with the general short date and time pattern of the
                // current culture.
                SetTrayIconText("Last synchronization: " + SettingsBase<SyncStateSettings>.Instance.LastSyncTime.ToString("g"));
                if (_soapManager.IsAppOnlineAndActive)
                {
                    statusIcon = _iconSuccess;
                }
                else
                {
                    statusIcon = _iconDisconnect;
                }
            }
            SetTrayIcon(statusIcon);
        }
        #endregion
    }
}
