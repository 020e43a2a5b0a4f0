/*
 * Compares the running version with the latest one the update API reports for the configured
 * channel. The item's title shows the higher of the two, and a newer server version is announced
 * through the messenger. SOAP handler failures are only logged, whether thrown directly or wrapped
 * by the blocking wait.
 */
using System;
using System.Dynamic;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Messages;
using Autofac;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;


namespace DorviVio.Windows.Sync.Tasks.Service
{
	public class CheckForUpdateTask : FileActivityTask
	{
		private IMessenger _messenger;
		private IUpdatesApi _updatesApi;

		public CheckForUpdateTask(FileActivityItem item, IUpdatesApi updatesApi, IMessenger messenger, ILifetimeScope container) : base(item)
		{
			_messenger = messenger;
			_updatesApi = updatesApi;

		}

		protected override void Process()
		{
			try
			{
				Logger.Info("Start");


				Version versionCurrent = Common.Constants.APP_VERSION;

				Item.StorageItem.Title = string.Format(Common.Constants.ProductVersionTemplate, versionCurrent.ToString(versionCurrent.Revision > 0 ? 4 : 3));


				int? updateChannelId = SettingsBase<Configuration>.Instance.Debug.UpdateChannelId;
				// .Result blocks and wraps any failure in an AggregateException, which is handled
				// below.
				var updates = _updatesApi.GetUpdates(updateChannelId).Result;


				if (updates != null)
				{
					Logger.Info("Result - Version: {0}, Url: {1}", updates.VersionName.ToString(), updates.Url);
				
					// A version string Version.Parse cannot read throws FormatException, which
					// neither catch below handles.
					Version versionServer = Version.Parse(updates.VersionName);
					if (versionServer > versionCurrent)
					{
						Item.StorageItem.Title = string.Format(Common.Constants.ProductVersionTemplate, versionServer.ToString(versionServer.Revision > 0 ? 4 : 3));

						_messenger.Send(new UpdateAvailableMessage(versionServer, updates.Url, updates.Changes));
					}

					// Sent for every non-null result, whether or not an update was found.
					_messenger.Send(new CheckedForUpdateMessage());
				}
				else
				{
					this.LogI("Result - <null>");
				}
			}
			catch (SoapHandlerException shEx)
			{
				Logger.Error(shEx, "");
			}
			catch (AggregateException ae)
			{
				// Inner SoapHandlerExceptions are logged and marked handled; any other inner
				// exception makes Handle rethrow.
				ae.Handle((_ex) =>
				{
					if (_ex is SoapHandlerException)
					{
						Logger.Error(_ex, "");
						return true;
					}
					return false;
				});

			}
		}
	}
}
