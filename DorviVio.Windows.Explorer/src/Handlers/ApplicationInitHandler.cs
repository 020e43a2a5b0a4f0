/*
 * Drives the WPF application's startup and shutdown. The constructor sets the app's shutdown mode
 * and the static logging and SOAP identity values. StartUp then runs a fixed chain: refuse the
 * SYSTEM account, parse the command line, check for a single instance, show the splash screen,
 * load strings, set registry keys, build the Autofac container, then set up the logger, device
 * serial, local database and SOAP services. If the app is configured, StartUpContinue runs next;
 * if not, it runs once the activation window closes. Startup failures arrive as
 * ApplicationStartException, are shown in a message box, and end the app.
 */
using Autofac;
using Autofac.Configuration;
using Autofac.Core;
using DorviVio.Desktop.Core.Configuration;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Exceptions.App;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Messages.App;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.LocalStore.Messaging;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Helpers.DeviceId;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Services;
using GalsaRio.Common.Uwp.Notifications;
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Handlers
{
	/// <summary>
	/// Container and commandLineHelper stay null until StartUp reaches CreateIocContainer and
	/// InitCommandLine, so members that read them depend on StartUp having run that far.
	/// </summary>
	public class ApplicationInitHandler
	{
		private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		protected App _app;
		private CommandLineParametersHandler commandLineHelper;
		private ApplicationSingleInstanceHandler singleInstanceHandler;
		private ApplicationErrorHandler errorHandler;
		/// <summary>
		/// Null until CreateIocContainer builds it, and set back to null by Shutdown.
		/// </summary>
		public IContainer Container { get; private set; }
		/// <summary>
		/// Returns null until InitCommandLine has created the parser.
		/// </summary>
		public string InstanceName { get => commandLineHelper?.InstanceName; }
		public string InstanceTitle { get => commandLineHelper?.InstanceTitle; }
		/// <summary>
		/// Set to true in StartUpContinue's finally, so it also becomes true when service
		/// resolution there throws.
		/// </summary>
		public bool IsInitialized { get; private set; } = false;

		/// <summary>
		/// Raised from a thread-pool task in SendInitMessages, so handlers do not run on the UI
		/// thread.
		/// </summary>
		public event Action<bool, string> ApplicationStarted;

		public ApplicationInitHandler(App app)
		{
			_app = app;
			// With explicit shutdown, closing the splash or activation window does not end the
			// process; only the Shutdown calls in this class do.
			_app.ShutdownMode = ShutdownMode.OnExplicitShutdown;

			GalsaRio.Log.Logger.IsAddThreadName = false;
			GalsaRio.Log.Logger.Separator = " | ";
			GalsaRio.Log.Logger.SetCurrentThreadName("MELNOLIX ShareUI");

			GalsaRio.Log.Constants.EventLogSource = "MELNOLIX Share";

			errorHandler = new ApplicationErrorHandler(_app);

			ShareSoapHandler.ApplicationName = "DorviVio Windows";
			ShareSoapHandler.ApplicationVersion = DorviVio.Windows.Common.Constants.APP_VERSION.ToString(4);
			ShareSoapHandler.DeviceType = "Desktop";
		}

		public void InitTheme()
		{
			// The "as" cast yields null if the resource is missing or is not a string.
			GalsaRio.Common.Constants.AppName = _app.Resources["StringDorviVioDesktop"] as string;
			// The explicit cast throws if the resource is missing or holds another type.
			Telerik.Windows.Controls.Windows8Palette.Palette.AccentColor = (System.Windows.Media.Color)_app.Resources["ThemePrimaryColor"];
			StyleManager.ApplicationTheme = new Windows8Theme();

			//For use with WpfHtmlEditor
			System.Windows.Forms.Application.EnableVisualStyles();
		}

		/// <summary>
		/// Only ApplicationStartException is caught here. Any other exception leaves StartUp after
		/// the finally has closed the splash screen.
		/// </summary>
		public void StartUp(string[] args)
		{
			SplashScreenUtil splashScreen = null;
			bool isStartSuccess = false;
			try
			{
				// Runs first, so a process running as SYSTEM stops before it touches the command
				// line, registry or settings.
				CheckUacSystemAccount();

				//Must be here !
				InitCommandLine(args);

				// Dereferences commandLineHelper, which is why InitCommandLine has to run just
				// before it.
				singleInstanceHandler = new ApplicationSingleInstanceHandler("MELNOLIX ShareDesktop", commandLineHelper.InstanceName);
				singleInstanceHandler.CheckStartSingleInstance(commandLineHelper.UrlToOpen);

                // Show or hide the splashscreen
                if (!commandLineHelper.IsHide)
                {
                    // The finally closes the splash whatever the outcome, even while the
                    // activation window is still open.
                    splashScreen = SplashScreenUtil.ShowSplashScreen(typeof(Windows.SplashWindow));
                }

				LoadLocaleStrings();
				
				InitRegistry();

				// InitLogger, InitDeviceSerial, InitDbContext and InitSoapIocServices all resolve
				// from Container, so they must come after this.
				CreateIocContainer();

				InitLogger();

				// The result is only checked in the configured branch; an unconfigured app goes to
				// activation whatever the serial.
				bool isSerialValid = InitDeviceSerial();
				// Also used as the fallback caption in the catch below.
				Common.MessageBoxEs.Title = this.InstanceTitle;

				InitDbContext();

				//Important for SendLog methods !!!
				InitSoapIocServices();

				if (!Configuration.Instance.UserSettings.IsConfigured)
				{
                    // The TypedParameter fills the window constructor's string parameter with the
                    // instance name.
                    var actWindow = Container.Resolve<ActivationWindow>(new TypedParameter(typeof(string), commandLineHelper.InstanceName));

                    // StartUp returns while this window is open; startup continues in
                    // ActivationWindow_Closed.
                    actWindow.Closed += ActivationWindow_Closed;
                    actWindow.Show();
                }
				else
				{
					if (!isSerialValid)
					{
						throw new ApplicationStartException(LocaleStrings.Instance.StringErrorDeviceSerialNotMatch, LocaleStrings.Instance.ApplicationCriticalErrorTitle);
					}

					StartUpContinue(false);
				}
			}
			catch (ApplicationStartException ex)
			{
				Logger.Error(ex);

				if (!ex.IsSilent)
				{
                    // Uses the exception's caption when set, otherwise the instance title set
                    // earlier, which is still null if the failure came before that assignment.
                    string caption = string.IsNullOrEmpty(ex.Caption) ? Common.MessageBoxEs.Title : ex.Caption;
                    MessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
				
				// Needed because of OnExplicitShutdown; without it a failed start would leave a
				// process with no window.
				_app.Shutdown();
			}
			finally
			{
				if (splashScreen != null)
				{
					splashScreen.CloseWindowSafe();
				}
			}
		}

		/// <summary>
		/// Overrides must leave commandLineHelper set, because StartUp dereferences it straight
		/// after.
		/// </summary>
		protected virtual void InitCommandLine(string[] args)
		{
			commandLineHelper = new CommandLineParametersHandler(_app);
			commandLineHelper.Parse(args);
		}

		/// <summary>
		/// Called on the UI thread, either directly from StartUp or from the activation window's
		/// Closed handler.
		/// </summary>
		private void StartUpContinue(bool isJustActivated)
		{
			try
			{
				InitIocServices();

				// Initialize SOAPs
				Task.Run(() => { InitSoapHandlers(); }); // Fire and forget task, no need to await it

                // Send initialization messages
                Task.Run(() => { SendInitMessages(); }); // Fire and forget task, no need to await it
            }
			finally
			{
				IsInitialized = true;
				// Resolves from Container in the finally, so it relies on CreateIocContainer
				// having succeeded.
				this.Container.Resolve<IMessenger>().Send(new AppInitializingStateChanged(this.IsInitialized));
			}
		}

		/// <summary>
		/// IsConfigured is checked again once the window has closed: a completed activation
		/// continues startup and a cancelled one shuts the app down. Exceptions from
		/// StartUpContinue are not caught here.
		/// </summary>
		private void ActivationWindow_Closed(object sender, EventArgs e)
		{
			try
			{
				if (Configuration.Instance.UserSettings.IsConfigured)
				{
					StartUpContinue(true);
				}
				else
				{
					_app.Shutdown();
				}
			}
			finally
			{
			}
		}

		/// <summary>
		/// Expects StartUp to have got past creating singleInstanceHandler.
		/// </summary>
		public void Shutdown()
		{
			try
			{
				singleInstanceHandler.StopSingleInstance();

                // Messenger.Default is the same instance that CreateIocContainer registers as
                // IMessenger.
                Messenger.Default.Send(new ApplicationExitMessage());
			}
			finally
			{
				// Cleared in the finally, so it happens even if stopping the single instance or
				// sending the message throws.
				Container = null;

				Logger.Info("~~~~~ Application Exit ~~~~~");
				Logger.Info("");
				Logger.Info("");
			}
		}

		/// <summary>
		/// Any registration or build failure is rethrown as ApplicationStartException, which
		/// StartUp turns into a message box and shutdown.
		/// </summary>
		protected virtual void CreateIocContainer()
		{
			try
			{
				var builder = new ContainerBuilder();

				// Register container instances
				builder.Register(c => _app).AsSelf().As<IApplication>().As<IApplicationSettings>().SingleInstance();
				builder.Register(c => _app.Dispatcher).SingleInstance();
				builder.RegisterInstance(commandLineHelper);
				// These lambdas have no SingleInstance, but each returns the same static instance,
				// so every resolve gets the same object.
				builder.Register(c => CommonSettings.Instance);
				builder.Register(c => SyncStateSettings.Instance);
				builder.Register(c => Configuration.Instance);
				builder.Register(c => Messenger.Default).As<IMessenger>();

                // Windows 10 notifications
                var deviceIdHelper = new DeviceIdHelper(false, false);
                // The notifications module is only registered when the OS major version is 10 or
                // above.
                if (deviceIdHelper.GetOSVersion().Major >= 10)
                {
                    builder.RegisterModule<NotificationsModule>();
                }

                // The parts' modules; ExplorerModule, registered after them, has the last word
                // where both register a type (the SOAP handlers as single instances).
                builder.RegisterModule<LoggerModule>();
                builder.RegisterModule<DorviVio.Desktop.Services.ServicesModule>();
                builder.RegisterModule<DorviVio.Desktop.ApiClient.OpenApi.OpenApiModule>();
                builder.RegisterModule<DorviVio.Desktop.UI.Core.UiCoreModule>();
                builder.RegisterModule<CommonModule>();
                builder.RegisterModule<LocalStoreModule>();
                builder.RegisterModule<CommonWpfModule>();
                builder.RegisterModule<FileActivityModule>();
                builder.RegisterModule<DorviVio.Windows.Sync.SyncModule>();
                builder.RegisterModule<DorviVio.Windows.Player.PlayerModule>();

                builder.RegisterModule<ExplorerModule>();
				// Registered after every module, so Autofac's last-registration-wins rule lets
				// types named in the app configuration override the modules' defaults.
				builder.RegisterModule(new ConfigurationSettingsReader());

				// Load optional modules from the configuration
				LoadOptionalModules(builder);

				// Module Load methods and any optional modules added above take effect only here.
				Container = builder.Build();
			}
			catch (Exception e)
			{
				throw new ApplicationStartException(e.Message, LocaleStrings.Instance.ApplicationCriticalErrorTitle, e);
			}
		}

		/// <summary>
		/// Never throws. A bad entry is logged as a warning and skipped; a failure to read the
		/// section at all is logged as an error and loads nothing.
		/// </summary>
		protected void LoadOptionalModules(ContainerBuilder builder)
		{
			try
			{
				foreach (ModuleElement module in ModulesSection.GetConfig().Modules)
				{
					try
					{
						// Type.GetType returns null for a name it cannot find, and the check below
						// then throws into the inner catch.
						var moduleType = Type.GetType(module.Type);

						// Types that do not implement IModule are skipped without a log entry.
						if (moduleType.IsAssignableTo<IModule>())
						{
							// Activator.CreateInstance needs a public parameterless constructor.
							IModule ioWifi = Activator.CreateInstance(moduleType) as IModule;
                            builder.RegisterModule(ioWifi);
                        }
					}
					catch (Exception e)
					{
						Logger.Warn(e, e.Message);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error(e, e.Message);
			}
		}

		/// <summary>
		/// Each resolve is done only to create the service. The results are discarded, and the
		/// order follows the existing comments.
		/// </summary>
		private void InitSoapIocServices()
		{
			try
			{
				var networkStatus = Container.Resolve<NetworkStatusService>();

				//Must be here, before any other SOAPs are inited and use these services !!!
				var ush = Container.Resolve<UpdatesSoapHandler>();
				var ash = Container.Resolve<AdSoapHandler>();
				
				var ss = Container.Resolve<ShareSoapHandler>();
				var sh = Container.Resolve<StorageSoapHandler>();
				var sor = Container.Resolve<SearchSoapHandler>();
				var hs = Container.Resolve<HistorySoapHandler>();
				var tc = Container.Resolve<TrackChangesSoapHandler>();
				var ws = Container.Resolve<WorkflowsSoapHandler>();
				var bs = Container.Resolve<BackupsSoapHandler>();
                
                var sm = Container.Resolve<SoapManager>();
				var sst = Container.Resolve<ILoginStatusProvider>();
            }
			catch (Exception e)
			{
				throw new ApplicationStartException(e.Message, LocaleStrings.Instance.ApplicationCriticalErrorTitle, e);
			}
		}

		/// <summary>
		/// Each resolve is done only to create the service, and the variables are unused. Any
		/// failure becomes ApplicationStartException.
		/// </summary>
		private void InitIocServices()
		{
			try
			{
				//LocalStore
				var ch = Container.Resolve<TaskbarIconHandler>();
				var chh = Container.Resolve<ConflictFileHandler>();

				//Sync iocs
				var stp = Container.Resolve<ISyncStatusProvider>();

				//Others
				var sp = Container.Resolve<SystemPowerHandler>(new TypedParameter(typeof(System.Windows.Application), _app));

				// The name comes from the runtime type, e.g. "@@ApplicationInitHandler@@" here,
				// and a subclass's name if this class is subclassed.
				var swh = Container.Resolve<ShellHookWindowHandler>(new TypedParameter(typeof(string), $"@@{GetType().Name}@@"));
				var wehh = Container.Resolve<WinEventHookHandler>();
				var cbh = Container.Resolve<ClipboardHandler>();
				var cb = Container.Resolve<ClipboardMonitor>();

				var smh = Container.Resolve<ShellExMessageHandler>(new TypedParameter(typeof(string), $"@@MELNOLIX ShareSyncWin@@"));
				
				var fsw = Container.Resolve<FileSystemWatcherService>();

				var aboutSettings = Container.Resolve<AboutUCState>();
				var sth = Container.Resolve<SyncTraceHandler>();

				// SyncInterval is in minutes, so a value of 15 gives a 15-minute interval.
				var timer = Container.ResolveNamed<ITimer>("MainSyncTimer");
				timer.Interval = TimeSpan.FromMinutes(CommonSettings.Instance.SyncInterval);
				timer.Start();

				//Must be here because these services are singleton autoStart !!!
				var timers = Container.Resolve<IEnumerable<ITimer>>();
			}
			catch (Exception e)
			{
				throw new ApplicationStartException(e.Message, LocaleStrings.Instance.ApplicationCriticalErrorTitle, e);
			}
		}

		/// <summary>
		/// IsSystem is true when the process runs as the LocalSystem account; the exception is
		/// caught by StartUp.
		/// </summary>
		private void CheckUacSystemAccount()
		{
			try
			{
				var wi = WindowsIdentity.GetCurrent();
				if (wi.IsSystem)
				{
					throw new ApplicationStartException("Please restart the application.", LocaleStrings.Instance.ApplicationCriticalErrorTitle);
				}
			}
			finally
			{
			}
		}

		private void LoadLocaleStrings()
		{
			try
			{
				// The first argument holds a {0} pattern and the second a fallback file. Merging
				// the result makes its keys resolvable through the app resources.
				ResourceDictionary resources = ResourceUtil.LoadLocaleStrings("Resources/LocaleStrings.{0}.xaml", "Resources/LocaleStrings.xaml");
				_app.Resources.MergedDictionaries.Add(resources);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Writes only under HKEY_CURRENT_USER, so no elevation is needed.
		/// </summary>
		private void InitRegistry()
		{
			try
			{
				#region Office

				string subKey = @"Software\Microsoft\Office\16.0\Common\Security\Trusted Protocols\All Applications\as:\";

				var officeKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKey);
				// Only existence matters; a missing key is created empty.
				if (officeKey == null)
				{
					Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subKey);
				}

				#endregion Office

				#region IE

				subKey = @"Software\Microsoft\Internet Explorer\ProtocolExecute\as\";

				// Opened writable because WarnOnOpen may be written below.
				var ieKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKey, true);
				if (ieKey == null)
				{
					//Warning - create silent !!!!
					ieKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subKey);
				}

				// A missing value reads as 1, so it is treated as prompting and set to 0.
				var value = ieKey.GetValue("WarnOnOpen", 1);
				if ((int)value != 0)
				{
					//Default -> 0 -> No prompt !
					ieKey.SetValue("WarnOnOpen", 0, Microsoft.Win32.RegistryValueKind.DWord);
				}

				#endregion IE
			}
			finally
			{
			}
		}

		private void InitLogger()
		{
			try
			{
				// Takes CommonSettings from the container, so this must follow CreateIocContainer.
				GalsaRio.Log.Logger.SetLogDetailsLevel(Container.Resolve<CommonSettings>().LogDetailsLevel);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Returns whether the stored device serial is accepted for this machine.
		/// </summary>
		private bool InitDeviceSerial()
		{
			try
			{
				var settings = Container.Resolve<CommonSettings>();
				bool isUniqId = settings.IsUseRegistryUniqueId;

				var deviceIdHelper = Container.Resolve<DeviceIdHelper>(new TypedParameter(typeof(bool), false), new TypedParameter(typeof(bool), isUniqId));

				bool isSerialOk = false;

				string savedSerial = settings.DeviceSerial;
				string currentSerial = deviceIdHelper.GetDeviceSerial();

                bool isRunOnVM = deviceIdHelper.IsRunOnVM();

                bool isSavedSerialVm = deviceIdHelper.IsSerialVM(savedSerial);

				Logger.Info($"SavedSerial: '{savedSerial ?? "<null>"}', CurrentSerial: '{currentSerial ?? "<null>"}'");

                // The serial is accepted and stored in any of these cases: running on a VM, the
                // saved serial is a VM serial, no serial is saved, or the command line asks for an
                // update. For example, a null saved serial stores the current one and returns
                // true.
                if (isRunOnVM || isSavedSerialVm || string.IsNullOrEmpty(savedSerial) || commandLineHelper.UpdateSerial)
				{
					// Settings are written only when the stored value actually changes.
					if (string.IsNullOrEmpty(savedSerial) ||!savedSerial.Equals(currentSerial))
					{
						// save device serial
						settings.UpdateSettings(s => { s.DeviceSerial = currentSerial; return true; });
					}

					isSerialOk = true;
				}
				else
				{
					// Exact, case-sensitive match, e.g. saved "A" and current "B" gives false, and
					// a configured app then stops in StartUp.
					isSerialOk = savedSerial.Equals(currentSerial);
				}

				return isSerialOk;
			}
			finally
			{
			}
		}

		private void InitDbContext()
		{
			try
			{
				// The executable path fills the helper's string parameter; a false result from
				// DoInitializeDb stops startup.
				bool isCreated = Container.Resolve<DorviVio.Windows.LocalStore.Helpers.DbContextHelper>(new TypedParameter(typeof(string), System.Windows.Forms.Application.ExecutablePath)).DoInitializeDb();

				if (!isCreated)
				{
					throw new ApplicationStartException(LocaleStrings.Instance.ApplicationCriticalError, LocaleStrings.Instance.ApplicationCriticalErrorTitle);
				}
			}
			finally
			{
			}
		}

		/// <summary>
		/// Runs on a thread-pool task from StartUpContinue, alongside SendInitMessages. Nothing
		/// orders the two tasks, and exceptions here do not reach StartUp.
		/// </summary>
		private void InitSoapHandlers()
		{
			try
			{
                var cfg = Container.Resolve<Configuration>();
                var userSettings = cfg.UserSettings;
                var commonSettings = Container.Resolve<CommonSettings>();
                var syncSettings = Container.Resolve<SyncStateSettings>();
                var sm = Container.Resolve<SoapManager>();

				//UserSettings must be initialized before any SOAP service is called !!!

				//Must be called first - other soaps has en event using these values !
				sm.SetUseProxy(commonSettings.Proxy.Type, commonSettings.Proxy.Url, commonSettings.Proxy.UseDefaultCredentials, commonSettings.Proxy.Username, commonSettings.Proxy.PasswordDecrypted);
				// Each configured storage is converted with ToStorageInfo before being passed to
				// the manager.
				sm.ReInit(userSettings.Url, userSettings.UserName, userSettings.Password, userSettings.IsUsingAD, userSettings.IsOAuth, cfg.Storages.ConvertAll(spSite => spSite.ToStorageInfo()), userSettings.ApiVersion);
				sm.TlsProtocolConfigured = userSettings.TLSProtocolForClientApps;
				sm.DeviceSerial = commonSettings.DeviceSerial;

				sm.SetLastLoginStatus(syncSettings.LastLoginStatus);

				//At this moment the ApiVersion is known in the autoupdate and event
				//is raised from the autoupdate.
				//Any way the version is checked after UserLoginStatus message is sent
                sm.CheckWSVersion();
			}
			finally
			{
			}
		}

		/// <summary>
		/// Also runs on a thread pool task, so message recipients and ApplicationStarted handlers
		/// are called off the UI thread.
		/// </summary>
		private void SendInitMessages()
		{
			try
			{
				var cfg = Container.Resolve<Configuration>();

				var msgSrv = Container.Resolve<IMessenger>();
				// Sent with a null item and the Started change for FilesConflict.
				msgSrv.Send(new DbItemMessage<FilesConflict>(null, DbItemChange.Started));

				msgSrv.Send(new PolicySettingsUpdatedMessage() { Settings = cfg.UserSettings, Storages = cfg.Storages });

				// Raised last, after the policy message, with the hide flag and the URL from the
				// command line.
				ApplicationStarted?.Invoke(commandLineHelper.IsHide, commandLineHelper.UrlToOpen);
			}
			finally
			{
			}
		}
	}
}
