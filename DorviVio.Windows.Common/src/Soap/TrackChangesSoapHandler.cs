/*
 * Manages change-monitoring items through TrackChanges.asmx as the IMonitorApi: creating, reading,
 * updating and deleting tracked items, and reading the activity log with its drive-item and user
 * lookups. Each async method wraps a synchronous call in Task.Run. The synchronous calls build an
 * options object, call CallSoapServiceForSpecificResult with a matching result handler, and pass a
 * nonzero ErrorCode to ThrowDorviVioError; the exception is the update/delete path, which returns
 * its yes/no result unchecked. Tokens are fetched per storage from the StorageSoapHandler, and
 * login goes through the ShareSoapHandler. Once the service reports the activity method missing, a
 * flag suppresses further activity requests for the life of the instance.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Soap
{
    public class TrackChangesSoapHandler : DorviVioSoapHandler, IMonitorApi
    {
        private const string METHOD_GET_TRACK_CHANGES_ITEMS = "GetTrackChangesItems";
        private const string METHOD_GET_TRACK_CHANGES_ITEM = "GetTrackChangesItem";
        private const string METHOD_CREATE_TRACK_CHANGES_ITEMS = "CreateTrackChangesItems";
        private const string METHOD_UPDATE_TRACK_CHANGES_ITEMS = "UpdateTrackChangesItems";
		private const string METHOD_CREATE_TRACK_CHANGES_ACTIVITY = "GetTrackChangesActivity";
		private const string METHOD_CREATE_TRACK_CHANGES_ACTIVITY_DRIVE_ITEMS = "GetTrackChangesActivityDriveItems";
		private const string METHOD_CREATE_TRACK_CHANGES_ACTIVITY_USERS = "GetTrackChangesActivityUsers";

		private StorageSoapHandler fStorageSoapHandler = null;
        private ShareSoapHandler fShareSoapHandler = null;
        /// <summary>
        /// Set when the activity call fails with EXCEPTION_CODE_NO_METHOD_ERROR; nothing here
        /// resets it, not even Init, so activity requests return null from then on.
        /// </summary>
        private bool fNoMonitorActivitySupport = false;

        public StorageSoapHandler StorageSoapHandler { set => fStorageSoapHandler = value; }
        public ShareSoapHandler ShareSoapHandler { set => fShareSoapHandler = value; }

        /// <summary>
        /// Holds the first instance constructed; later constructions leave it unchanged.
        /// </summary>
        public static TrackChangesSoapHandler Instance { get; private set; }


        /// <summary>
        /// Makes a live request for page 0 with no filter or sorting. It reads false only when that
        /// request returns null, which happens once the missing-method flag is set; other failures
        /// surface as exceptions.
        /// </summary>
        public bool IsMonitorActivitySupport
        {
            get
            {
                var result = GetTrackChangesActivity(null, null, 0);
                return result != null;
            }
        }

        public TrackChangesSoapHandler(NetworkStatusService networkStatusService) : base(networkStatusService)
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public override void Init(string soapUrlBase)
        {
            base.Init(soapUrlBase);

            // Runs after base.Init, so any prefix clients the base registered are dropped and
            // fSoapClient names TrackChanges.asmx.
            this.fSoapClientsByPrefix.Clear();

            fSoapClient = new SoapClientInfo() { Path = "TrackChanges.asmx", SoapClientType = typeof(DorviVio.Windows.Common.EsTrackChanges.TrackChanges) };
        }

        public override SoapClientAuthData GetAuthData(object extraValue)
        {
            return fStorageSoapHandler?.GetAuthData(extraValue);
        }

        // IMonitorApi
        public async Task<SoapResult<IEnumerable<TrackChangesItemInfo>>> CreateMonitor(string driveName, IEnumerable<string> files, IEnumerable<TrackChangesItemAction> actions,
            TrackChangesNotificationType notificationType, TrackChangesType changesType)
        {
            return await Task.Run(() =>
            {
                // ToArray throws ArgumentNullException for null files or actions.
                var result = CreateTrackChangesItem(driveName, files.ToArray(), actions.ToArray(), notificationType, changesType);
                // IsInvalidWsUrl is copied along with the error fields, and a Result of any type
                // other than TrackChangesItemInfo[] becomes null.
                return new SoapResult<IEnumerable<TrackChangesItemInfo>>()
                {
                    ErrorCode = result.ErrorCode,
                    ErrorMessage = result.ErrorMessage,
                    ErrorDetails = result.ErrorDetails,
                    IsInvalidWsUrl = result.IsInvalidWsUrl,
                    Result = result.Result as TrackChangesItemInfo[]
                };
            });
        }

        public SoapResult CreateTrackChangesItem(string storageName, string[] filesPath, TrackChangesItemAction[] watchActions,
            TrackChangesNotificationType notificationType, TrackChangesType changeType)
        {
            SoapResult result = null;

            CreateTrackChangesItemsOptions options = new CreateTrackChangesItemsOptions()
            {
                Items = filesPath,
                Actions = watchActions,
                NotificationType = notificationType,
                TrackType = changeType
            };

            // The only call in this file that passes a non-null third argument, the storage name.
            result = CallSoapServiceForSpecificResult(METHOD_CREATE_TRACK_CHANGES_ITEMS, new object[] { options }, storageName, null, new CreateTrackChangesItemResultHandler(), typeof(SoapResult));

            if (result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_CREATE_TRACK_CHANGES_ITEMS, result);
            }

            return result;
        }

        public async Task<SoapResult<TrackChangesItemInfo>> GetMonitorItem(int monitorId)
        {
            return await Task.Run(() =>
            {
                var changesItem = GetTrackChangesItem(monitorId);
                // Only Result is set, because a nonzero code from GetTrackChangesItem has already
                // been passed to ThrowDorviVioError.
                return new SoapResult<TrackChangesItemInfo>()
                {
                    Result = changesItem
                };
            });
        }

        public TrackChangesItemInfo GetTrackChangesItem(int trackChangesItemId)
        {
            SoapResult result = null;

            GetTrackChangesItemOptions options = new GetTrackChangesItemOptions()
            {
                TrackChangesItemId = trackChangesItemId
            };

            result = CallSoapServiceForSpecificResult(METHOD_GET_TRACK_CHANGES_ITEM, new object[] { options }, null, null, new GetTrackChangesItemResultHandler(), typeof(SoapResult));

            if (result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_TRACK_CHANGES_ITEM, result);
            }

            // The as-cast yields null if the handler produced some other result type.
            return result.Result as TrackChangesItemInfo;
        }

        public async Task<YesNoSoapResult> DeleteMonitorItem(int[] monitorIds)
        {
            return await Task.Run(() =>
            {
                return DeleteTrackChangesItems(monitorIds);
            });
        }

        public YesNoSoapResult DeleteTrackChangesItems(int[] deleteTrackInfo = null)
        {
            // Deletion uses the same service method as updating, with no update list. For example,
            // DeleteTrackChangesItems(new[] { 4 }) sends Delete = {4} and Update = null.
            return UpdateTrackChangesItems(null, deleteTrackInfo);
        }


        public async Task<YesNoSoapResult> UpdateMonitorItems(TrackChangesItemUpdateInfo[] monitorItems)
        {
            var soapResult = await Task.Run(() =>
            {
                return UpdateTrackChangesItems(monitorItems);
            });

            return soapResult;
        }

        /// <summary>
        /// Both lists travel in one request, so a caller can update and delete together. The yes/no
        /// result comes back without an ErrorCode check, and the direct cast requires the call to
        /// yield a YesNoSoapResult.
        /// </summary>
        public YesNoSoapResult UpdateTrackChangesItems(TrackChangesItemUpdateInfo[] trackChangesItemUpdateInfos,
            int[] deleteTrackInfo = null)
        {
            UpdateTrackChangesItemsOptions options = new UpdateTrackChangesItemsOptions()
            {
                Delete = deleteTrackInfo,
                Update = trackChangesItemUpdateInfos
            };

            var yesNoResult = (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_UPDATE_TRACK_CHANGES_ITEMS, new object[] { options }, null, null, new YesNoResultHandler(), typeof(YesNoSoapResult));
            return yesNoResult;
        }


        public async Task<SoapResult<IEnumerable<TrackChangesItemInfo>>> GetMonitorItems()
        {
            return await Task.Run(() =>
            {
                var changesItems = GetTrackChangesItems();
                // ErrorCode is fixed at 0 because nonzero codes were handed to ThrowDorviVioError
                // inside GetTrackChangesItems.
                return new SoapResult<IEnumerable<TrackChangesItemInfo>>()
                {
                    ErrorCode = 0,
                    Result = changesItems
                };
            });
        }

        public List<TrackChangesItemInfo> GetTrackChangesItems()
        {
            SoapResult result = null;

            // A fresh CommonStorageOptions with no fields set.
            CommonStorageOptions options = new CommonStorageOptions();

            result = CallSoapServiceForSpecificResult(METHOD_GET_TRACK_CHANGES_ITEMS, new object[] { options }, null, null, new GetTrackChangesItemsResultHandler(), typeof(SoapResult));

            if (result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_TRACK_CHANGES_ITEMS, result);
            }

            // Result must be a TrackChangesItemInfo[]; a null or other type makes the List
            // constructor throw ArgumentNullException. The same holds for the activity, drive-item
            // and user lists below.
            return new List<TrackChangesItemInfo>(result.Result as TrackChangesItemInfo[]);
        }


		public async Task<SoapResult<IEnumerable<TrackChangesActivityInfo>>> GetMonitorActivity(TrackChangesActivityFilterData filterData, TrackChangesActivitySortingData sortingData, int pageNumber)
		{
			return await Task.Run(() =>
			{
				var activityItems = GetTrackChangesActivity(filterData, sortingData, pageNumber);
				// When activity is unsupported, the null list comes through as a null Result
				// alongside ErrorCode 0.
				return new SoapResult<IEnumerable<TrackChangesActivityInfo>>()
				{
					ErrorCode = 0,
					Result = activityItems
				};
			});
		}

		public List<TrackChangesActivityInfo> GetTrackChangesActivity(TrackChangesActivityFilterData filterData, TrackChangesActivitySortingData sortingData, int pageNumber)
		{
			SoapResult result = null;

			GetTrackChangesActivityOptions options = new GetTrackChangesActivityOptions()
			{
				FilterData = filterData,
				SortData = sortingData,
				PageNumber = pageNumber,
			};

			// Once the missing-method flag is set, the request is skipped entirely and null is
			// returned.
			if (!fNoMonitorActivitySupport)
			{
				try
				{
					result = CallSoapServiceForSpecificResult(METHOD_CREATE_TRACK_CHANGES_ACTIVITY, new object[] { options }, null, null, new GetTrackChangesActivityResultHandler(), typeof(SoapResult));
				}
				catch (SoapHandlerException ex)
				{
					// A missing service method sets the flag and yields null, which is how
					// IsMonitorActivitySupport comes to read false; any other SoapHandlerException
					// is rethrown.
					if (ex.ErrorCode == EXCEPTION_CODE_NO_METHOD_ERROR)
					{
						fNoMonitorActivitySupport = true;
						return null;
					}
					throw ex;
				}
				if (result.ErrorCode != 0)
                {
                    ThrowDorviVioError(METHOD_CREATE_TRACK_CHANGES_ACTIVITY, result);
                }

				return new List<TrackChangesActivityInfo>(result.Result as TrackChangesActivityInfo[]);
			}
			return null;
		}

		public List<FoundDriveItemInfo> GetTrackChangesActivityDriveItems(string query, int? driveItemTrackId)
		{
			SoapResult result = null;

			GetTrackChangesActivityDriveItemsOptions options = new GetTrackChangesActivityDriveItemsOptions()
			{
				Query = query,
				DriveItemTrackId = driveItemTrackId
			};

			// Unlike GetTrackChangesActivity, this call has no missing-method handling, so any
			// failure propagates.
			result = CallSoapServiceForSpecificResult(METHOD_CREATE_TRACK_CHANGES_ACTIVITY_DRIVE_ITEMS, new object[] { options }, null, null, new GetTrackChangesActivityDriveItemsResultHandler(), typeof(SoapResult));

			if (result.ErrorCode != 0)
			{
				ThrowDorviVioError(METHOD_CREATE_TRACK_CHANGES_ACTIVITY_DRIVE_ITEMS, result);
			}

			return new List<FoundDriveItemInfo>(result.Result as FoundDriveItemInfo[]);
		}

		public List<FoundUserInfo> GetTrackChangesActivityUsers(string query)
		{
			SoapResult result = null;

			GetTrackChangesActivityUsersOptions options = new GetTrackChangesActivityUsersOptions()
			{
				Query = query,
			};

			result = CallSoapServiceForSpecificResult(METHOD_CREATE_TRACK_CHANGES_ACTIVITY_USERS, new object[] { options }, null, null, new GetTrackChangesActivityUsersResultHandler(), typeof(SoapResult));

			if (result.ErrorCode != 0)
			{
				ThrowDorviVioError(METHOD_CREATE_TRACK_CHANGES_ACTIVITY_USERS, result);
			}

			return new List<FoundUserInfo>(result.Result as FoundUserInfo[]);
		}


		protected override string GetToken(object extraValue)
        {
            // extraValue is cast to string, so it must be a string or null; any other type throws
            // InvalidCastException. The token here is chosen per storage, whereas the history and
            // search handlers take theirs from the ShareSoapHandler.
            return fStorageSoapHandler.GetTokenForStorage((string)extraValue);
        }

        protected override bool GetLoginStatus(object extraValue)
        {
            // Login status and login still go through the ShareSoapHandler, which must be assigned
            // first.
            return fShareSoapHandler.GetLoginStatusWrap(extraValue);
        }

        protected override bool DoLoginInternal(NetworkCredential credentials, object extraValue)
        {
            return fShareSoapHandler.DoLoginInternalWrap(credentials, extraValue);
        }
    }
}
