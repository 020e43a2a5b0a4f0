/*
 * Enforces offline lock and wipe rules while the client is not online and active. Three things
 * lead to ClearDevice: a device or user lock reported after a successful login, more whole days
 * since the last active device status than the configured homing days, or repeated signs that the
 * clock was set back. ClearDevice deletes synced files listed in the downloads database, wipes the
 * config folder, reloads the settings and reinitialises SoapManager. SyncStateSettings carries
 * state between runs: the last active time, the last counted day total and the tamper count.
 */
using System;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.HomingDays;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalsaRio.Common.Config;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using System.IO;
using System.Linq;
using ComparisonFunc = System.Comparison<DorviVio.Windows.LocalStore.Files>;

namespace DorviVio.Windows.Sync.Tasks.Service
{
	public class CheckHomingStatusTask : FileActivityTask
	{
		private GalaSoft.MvvmLight.Messaging.IMessenger _messenger;
		private IDbContextHelper _dbContextHelper;
		private SoapManager _soapManager;
		private string _rootPath;

		private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();

		public CheckHomingStatusTask(FileActivityItem item, GalaSoft.MvvmLight.Messaging.IMessenger messenger,
			IDbContextHelper dbContextHelper, 
			SoapManager soapManager, CommonService commonService) : base(item)
		{
			_messenger = messenger;
			_dbContextHelper = dbContextHelper;
			_soapManager = soapManager;
			_rootPath = commonService.RootPath;
		}

		protected override void Process()
		{
			if (_soapManager.IsAppOnlineAndActive)
				return;

			Configuration userCfg = SettingsBase<Configuration>.Instance;
			bool isCleared = false;

			if (_soapManager.IsLoginSuccess)
			{
				// The server's lock flags are only used after a successful login; the clock check
				// below runs in either case unless a wipe already happened.
				isCleared = CheckDeviceWipeOff(_soapManager.IsDeviceLocked || _soapManager.IsUserLocked);
			}

			if(!isCleared)
			{
				// Locked only results from a tamper count above 5, which CheckDeviceWipeOff also
				// treats as a reason to clear, so this call wipes; a Warning result changes
				// nothing here.
				if(CheckSystemDateTamper() == SystemDateTamperStatus.Locked)
				{
					CheckDeviceWipeOff(false);
				}
			}

			// All three must be empty for the message to be sent.
			if (string.IsNullOrEmpty(userCfg.UserSettings.Url) &&
				string.IsNullOrEmpty(userCfg.UserSettings.UserName) &&
				string.IsNullOrEmpty(userCfg.UserSettings.Password))
			{
				_messenger.Send(new EmptySettingsMessage());
			}
		}

		private SystemDateTamperStatus CheckSystemDateTamper()
		{
			SyncStateSettings ssCfg = SettingsBase<SyncStateSettings>.Instance;
			if (SettingsBase<Configuration>.Instance.HomingDaysFirstRun)
			{
				return SystemDateTamperStatus.Normal;
			}

			double lastHomingDaysOverActive = DateTime.UtcNow.Subtract(ssCfg.LastDeviceStatusActive).TotalDays;

			DateTime lastHomingDaysOverRefreshed = ssCfg.LastDeviceStatusRefresh;

			// Any of these counts as the clock having been set back: a stored time in the future,
			// or fewer elapsed days than last recorded. For example, LastHomingDaysOver is 10 but
			// only 7.5 days have passed since the last active status.
			if (ssCfg.LastDeviceStatusActive > DateTime.UtcNow ||
				lastHomingDaysOverRefreshed > DateTime.UtcNow ||
				lastHomingDaysOverActive < ssCfg.LastHomingDaysOver)
			{
				ssCfg.UpdateSettings(settings =>
				{
					settings.HomingDaysTamperCount++;
					return true;
				});

				_messenger.Send(new ProcessErrorMessage()
				{
					Error = new Exception(LocaleStrings.Instance.HomingDaysTamper)
				});

				// Counts 1 to 5 only warn; from the sixth tamper onward the result is Locked.
				if (ssCfg.HomingDaysTamperCount <= 5)
				{
					return SystemDateTamperStatus.Warning;
				}

				return SystemDateTamperStatus.Locked;
			}

			return SystemDateTamperStatus.Normal;
		}

		private bool CheckDeviceWipeOff(bool isLocked, bool skipDorviVioHome = false)
		{
			Configuration configuration = SettingsBase<Configuration>.Instance;
			SyncStateSettings syncStateSettings = SettingsBase<SyncStateSettings>.Instance;

			this.LogI("isLocked - {0}", isLocked);

			bool isHomingDaysLocked = false;
			int homingDaysReached = syncStateSettings.LastHomingDaysOver;

			if (!configuration.HomingDaysFirstRun)
			{
				int userHomingDays = configuration.UserSettings.HomingDays;
				// Whole days, rounded down. With HomingDays 30, 31.4 days gives 31 and is over the
				// limit, while 30.9 gives 30 and is not.
				homingDaysReached = (int)Math.Floor(DateTime.UtcNow.Subtract(syncStateSettings.LastDeviceStatusActive).TotalDays);

				this.LogI("HomingDays - {0}, HomingDaysReached - {1}, HomingDaysTamperCount - {2}", userHomingDays, homingDaysReached, syncStateSettings.HomingDaysTamperCount);

				// A HomingDays value of 0 or less turns the day limit off; the tamper count still
				// applies.
				isHomingDaysLocked = syncStateSettings.HomingDaysTamperCount > 5 || (userHomingDays > 0 && !isLocked && homingDaysReached > userHomingDays);

			}


			if (isLocked | isHomingDaysLocked)
			{
				this.LogW("***** ++++++ !!!!!! Clearing device !!!!!! ++++++ *****");
				this.LogW("***** ++++++ !!!!!! Clearing device !!!!!! ++++++ *****");
				this.LogW("***** ++++++ !!!!!! Clearing device !!!!!! ++++++ *****");
				this.LogW("***** ++++++ !!!!!! Clearing device !!!!!! ++++++ *****");
				this.LogW("***** ++++++ !!!!!! Clearing device !!!!!! ++++++ *****");

				// A wipe returns before the day count is saved.
				ClearDevice(skipDorviVioHome);
				return true;
			}

			// This stored total is the baseline that CheckSystemDateTamper compares against on the
			// next run.
			syncStateSettings.UpdateSettings(ssCfg =>
			{
				ssCfg.LastHomingDaysOver = homingDaysReached;
				return true;
			});


			return false;
		}

		/// <summary>
		/// The settings are reloaded only after the config folder is wiped. ReInitSoap runs last so
		/// that it reads the reloaded values.
		/// </summary>
		public void ClearDevice(bool skipDorviVioHome = false)
		{
			if(!skipDorviVioHome)
			{
				this.LogI("Clearing synced storage files!");
				ClearDorviVioHomeFolder();
			}

            this.LogI("Clearing settings files!");
            ClearDorviVioConfigFolder();

            SettingsBase<OutlookSettings>.Reload();
            SettingsBase<CommonSettings>.Reload();

            SettingsBase<SyncStateSettings>.Reload();
			SettingsBase<Configuration>.Reload();
			Configuration.Save();

			ReInitSoap();
		}

		private void ReInitSoap()
		{
			
			Configuration configuration = SettingsBase<Configuration>.Instance;
			UserSettings userSettings = configuration.UserSettings;

			CommonSettings commonSettings = SettingsBase<CommonSettings>.Instance;

			// Uses the static SoapManager.Instance, not the injected _soapManager.
			SoapManager.Instance.SetUseProxy(commonSettings.Proxy.Type, commonSettings.Proxy.Url,
				commonSettings.Proxy.UseDefaultCredentials, commonSettings.Proxy.Username, commonSettings.Proxy.PasswordDecrypted);

			SoapManager.Instance.ReInit(userSettings.Url, userSettings.UserName, userSettings.Password,
				userSettings.IsUsingAD, userSettings.IsOAuth,
				configuration.Storages.ConvertAll(s => s.ToStorageInfo()), userSettings.ApiVersion);
		}


		void ClearDorviVioConfigFolder()
		{
			try
			{
				string configPath = SettingsSerializer<object>.ConfigPath;
				FSUtil.WipeOffDirectory(configPath);

				// Recreated so the config folder exists after the wipe; any failure is logged, not
				// rethrown.
				if(!Directory.Exists(configPath))
				{
					Directory.CreateDirectory(configPath);
				}
			}
			catch (Exception ex)
			{
				this.LogE("", ex);
			}
		}

		void ClearDorviVioHomeFolder()
		{
			try
			{

				string rootFolder = _rootPath;

				var files = DownloadsDb.Files.ToList();

				//sort by name since files with `names higher in alphabet virtually always located deeper in tree
				files.Sort((f1, f2) => f2.Name.CompareTo(f1.Name));

				//delete each file/folder
				foreach (var file in files)
				{
					// Descending order puts "Docs\a.txt" before "Docs", so a child is removed
					// before its folder. Each name is marked in progress before its delete.
					FilesInProgressUtil.Instance.AddFileInProgress(file.Name);
					var filePath = rootFolder + "\\" + file.Name;

					try
					{
						if (File.Exists(filePath))
						{
							this.LogI("File - {0}", filePath);

							File.Delete(filePath);
						}
						else if (Directory.Exists(filePath))
						{
							this.LogI("Directory - {0}", filePath);

							bool hasHiddenFiles = CheckFolderContainsValidUserFiles(filePath);

							// Recursive only when every file below is hidden or system. Otherwise
							// the delete is non-recursive, which fails on a non-empty folder; the
							// failure is logged and the visible files are kept.
							Directory.Delete(filePath, !hasHiddenFiles);
						}
					}
					catch (Exception ex)
					{
						this.LogE("{0}: {1} - Path '{2}'", ex.GetType(), ex.Message, filePath);
					}

				}

				// In-progress marks are removed only after every delete has been tried.
				foreach (ESFiles file in files)
				{
					FilesInProgressUtil.Instance.RemoveFileInProgress(file.Name);
				}

				//we asked to delete only children of rootFolder, but now delete it too
				try
				{
					// If the root is missing, the file scan throws; that is logged and the root is
					// recreated below.
					if (!CheckFolderContainsValidUserFiles(rootFolder))
					{
						Directory.Delete(rootFolder, true);
					}
				}
				catch (Exception ex)
				{
					this.LogE("{0}: {1} - Path '{2}'", ex.GetType(), ex.Message, rootFolder);
				}

				if (!Directory.Exists(rootFolder))
				{
					Directory.CreateDirectory(rootFolder);
				}
			}
			catch (Exception ex)
			{
				this.LogE("", ex);
			}
		}

		private static bool CheckFolderContainsValidUserFiles(string fullPath)
		{
			// Scans all subfolders and stops at the first file that is neither hidden nor system.
			// A folder with no files, or with only hidden or system files, gives false.
			var allFilesInFolder = Directory.GetFiles(fullPath, "*", SearchOption.AllDirectories);

			bool hasValidFiles = false;
			foreach (var filePath in allFilesInFolder)
			{
				var fileAttributes = File.GetAttributes(filePath);

				hasValidFiles = ((fileAttributes & FileAttributes.Hidden) == 0 && (fileAttributes & FileAttributes.System) == 0);

				if (hasValidFiles)
				{
					break;
				}
			}

			return hasValidFiles;
		}


	}
}
