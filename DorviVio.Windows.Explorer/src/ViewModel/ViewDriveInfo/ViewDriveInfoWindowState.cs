/*
 * Holds the state of a drive-info window for one root item: permission, download and web-edit
 * strings copied once at construction, plus quota figures fetched from the storage SOAP service.
 * Storage-type items load at construction, and the recalculate command reloads with a forced
 * calculation. Loading polls the service on a background task until the reported flags read
 * Default, then fills the quota properties while IsLoading is true.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.ViewDriveInfo
{
	[NotifyPropertyChanged]
	[AddINotifyPropertyChangedInterface]
	public class ViewDriveInfoWindowState : ICancelableViewModel
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();

		public ViewDriveInfoWindowState(RootItem driveItem)
		{
			Drive = driveItem;
			MyPermissionString = Drive?.StorageInfo?.Access.ToString() ?? "";
			DownloadString = Drive?.DownloadString;
			WebEditString = Drive?.WebEditString;
			RecalculateCommand = new DelegateCommand(Recalculate);
			Initialize();
		}

		public bool IsLoading { get; set; }
		public bool CloseTrigger { get; set; }
		public RootItem Drive { get; set; }
		public string MyPermissionString { get; private set; }
		public string DownloadString { get; private set; }
		public string WebEditString { get; private set; }
		public bool IsQuota { get; set; }
		public double QuotaUsed { get; set; }
		public int QuotaTotal { get; set; }
		public DateTime CalculatedAt { get; set; }
		public ICommand RecalculateCommand { get; private set; }

		/// <summary>
		/// The constructor does not await this, so quota values arrive later through property
		/// changes.
		/// </summary>
		protected async void Initialize()
		{
			if (Drive?.Type == RootItemType.Storage)
			{
				await Load();
			}
		}

		private async void Recalculate(object parameter)
		{
			await Load(true);
		}

		private async Task Load(bool isRecalculate = false)
		{
			IsLoading = true;
			try
			{
				var info = await Task.Run(async () =>
				{
					var forceCalculate = isRecalculate;
					DriveInfo driveInfo = null;
					var flags = DriveFlags.Running;
					while (flags != DriveFlags.Default)
					{
						// A Drive that is not a StorageItem throws here, and the catch below logs
						// it.
						driveInfo = StorageSoapHandler.Instance.GetDriveInfo(forceCalculate, ((StorageItem)Drive).Title).Result;
						if (forceCalculate)
						{
							// The forced first call only triggers a calculation, so its flags are
							// ignored and at least one more poll follows.
							forceCalculate = false;
							flags = DriveFlags.Running; // calculation forced, wait and poll again
						}
						else
						{
							// A null reply counts as finished and ends the loop, leaving the
							// properties unchanged.
							flags = driveInfo?.Flags ?? DriveFlags.Default;
						}

						if (flags != DriveFlags.Default)
						{
							await Task.Delay(1000);
						}
					}

					return driveInfo;
				});

				if (info != null)
				{
					IsQuota = info.Capacity > 0;
					// Rounds to three decimals, so 12.34567 becomes 12346 / 1000 = 12.346.
					QuotaUsed = Math.Round(info.CapacityUsed * 1000) / 1000;
					QuotaTotal = IsQuota ? info.Capacity : 0;
					CalculatedAt = info.CalculatedAt?.ToLocalTime() ?? DateTime.Now;
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to load drive info");
			}
			finally
			{
				IsLoading = false;
			}
		}

		public bool IsCanCancel()
		{
			return true;
		}
	}
}
