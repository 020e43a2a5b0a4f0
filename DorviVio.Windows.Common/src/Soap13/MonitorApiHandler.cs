/*
 * Adapts the app's change-tracking ("monitor") operations to the generated REST API client. Each
 * public method translates app enums and models into one request model, awaits a single ApiClient
 * call and wraps the response with GetSoapResult into the SOAP-style result types the callers
 * expect. The drives provider is used in two directions: drive name to id when creating monitors,
 * and drive id to drive details when converting returned items. Create, single get and list get
 * all convert service items through GetTrackChangesItemInfo. The only state is the two injected
 * dependencies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Desktop.ApiClient;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Soap13
{
    /// <summary>
    /// Every operation is stateless apart from the injected client and provider, so one instance
    /// can serve repeated calls.
    /// </summary>
    public class MonitorApiHandler : IMonitorApi
    {
        private readonly IApiDrivesProvider _apiDrivesProvider;
        /// <summary>
        /// Although not readonly, it is assigned only in the constructor.
        /// </summary>
        private ApiClient _apiClient;

        /// <summary>
        /// Both dependencies are stored without null checks, so a null argument surfaces only when
        /// a method first uses it.
        /// </summary>
        public MonitorApiHandler(ApiClient apiClient, IApiDrivesProvider apiDrivesProvider)
        {
            _apiClient = apiClient;
            _apiDrivesProvider = apiDrivesProvider;
        }
        
        /// <summary>
        /// Hard-coded to true, so callers that check this flag will always offer GetMonitorActivity
        /// for this handler.
        /// </summary>
        public bool IsMonitorActivitySupport => true;

        /// <summary>
        /// The id array is sent as-is in one delete request.
        /// </summary>
        public async Task<YesNoSoapResult> DeleteMonitorItem(int[] monitorIds)
        {
            var mRes = await _apiClient.MonitorsDeleteAsync(new DeleteMonitorItemsModel
            {
                MonitorItemIds = monitorIds
            });
            // The callback copies the response's boolean Result onto the YesNoSoapResult that
            // GetSoapResult builds.
            return mRes.GetSoapResult(result => result.Result = mRes.Result);
        }

        public async Task<YesNoSoapResult> UpdateMonitorItems(
            TrackChangesItemUpdateInfo[] monitorItems)
        {
            // Only the first item's Actions, NotificationType and TrackType go into the request,
            // but every item's id does. Every listed monitor therefore receives the first item's
            // settings: items set to Daily and Weekly are both sent as Daily.
            var monitorItem = monitorItems.FirstOrDefault();
            // Ids come from all items, not just the first, so one request updates the whole batch.
            var ids = monitorItems.Select(m => m.TrackChangesItemId);

            // Notification type maps Instant and Daily by name and sends anything else as Weekly.
            // Track type maps four values by name and sends any other value as
            // SomeoneElseChangeMyModFile.
            var mRes = await _apiClient.MonitorsUpdateAsync(new UpdateMonitorItemsModel
            {
                Actions = monitorItem.Actions.Select(a =>
                {
                    // Five actions map by name. Any other value, ManageChanged included, falls to
                    // Actions.ManageChanged.
                    switch (a)
                    {
                        case TrackChangesItemAction.ShareChanged:
                            return Actions.ShareChanged;
                        case TrackChangesItemAction.Unlocked:
                            return Actions.Unlocked;
                        case TrackChangesItemAction.Deleted:
                            return Actions.Deleted;
                        case TrackChangesItemAction.Modified:
                            return Actions.Modified;
                        case TrackChangesItemAction.New:
                            return Actions.New;
                        default:
                            return Actions.ManageChanged;
                    }
                }),
                NotificationType = monitorItem.NotificationType == TrackChangesNotificationType.Instant
                    ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelNotificationType.Instant
                    : monitorItem.NotificationType == TrackChangesNotificationType.Daily
                        ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelNotificationType
                            .Daily
                        : global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelNotificationType
                            .Weekly,
                TrackType = monitorItem.TrackType == TrackChangesType.EverythingIsImportant
                    ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                        .AnyChange
                    : monitorItem.TrackType == TrackChangesType.SomeoneElseChange
                        ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                            .SomeoneElseChange
                        : monitorItem.TrackType == TrackChangesType.AnyChangeMyFile
                            ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                                .AnyChangeMyFile
                            : monitorItem.TrackType == TrackChangesType.SomeoneElseChangeMyFile
                                ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                                    .SomeoneElseChangeMyFile
                                : global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                                    .SomeoneElseChangeMyModFile,
                MonitorItemIds = ids
            });
            // As in DeleteMonitorItem, the service's boolean is copied into the YesNoSoapResult.
            return mRes.GetSoapResult(result => result.Result = mRes.Result);
        }

        /// <summary>
        /// Creates monitors on a set of files of one drive, all sharing the same actions,
        /// notification type and track type.
        /// </summary>
        public async Task<SoapResult<IEnumerable<TrackChangesItemInfo>>> CreateMonitor(string driveName,
            IEnumerable<string> files, IEnumerable<TrackChangesItemAction> actions,
            TrackChangesNotificationType notificationType, TrackChangesType changesType)
        {
            // The service identifies drives by id, so the app's drive name is translated first.
            var id = _apiDrivesProvider.GetDriveId(driveName);
            // The file list is passed unchanged as Items. The enum mappings below are the same as
            // in UpdateMonitorItems, including the Weekly and SomeoneElseChangeMyModFile
            // fallbacks.
            var mRes = await _apiClient.MonitorsCreateAsync(new CreateMonitorItemsModel
            {
                Actions = actions.Select(a =>
                {
                    // Unmatched values, ManageChanged included, become Actions.ManageChanged.
                    switch (a)
                    {
                        case TrackChangesItemAction.ShareChanged:
                            return Actions.ShareChanged;
                        case TrackChangesItemAction.Unlocked:
                            return Actions.Unlocked;
                        case TrackChangesItemAction.Deleted:
                            return Actions.Deleted;
                        case TrackChangesItemAction.Modified:
                            return Actions.Modified;
                        case TrackChangesItemAction.New:
                            return Actions.New;
                        default:
                            return Actions.ManageChanged;
                    }
                }),
                DriveId = id,
                Items = files,
                NotificationType = notificationType == TrackChangesNotificationType.Instant
                    ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelNotificationType.Instant
                    : notificationType == TrackChangesNotificationType.Daily
                        ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelNotificationType
                            .Daily
                        : global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelNotificationType
                            .Weekly,
                TrackType = changesType == TrackChangesType.EverythingIsImportant
                    ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                        .AnyChange
                    : changesType == TrackChangesType.SomeoneElseChange
                        ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                            .SomeoneElseChange
                        : changesType == TrackChangesType.AnyChangeMyFile
                            ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                                .AnyChangeMyFile
                            : changesType == TrackChangesType.SomeoneElseChangeMyFile
                                ? global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                                    .SomeoneElseChangeMyFile
                                : global::DorviVio.Desktop.ApiClient.OpenApi.Client.BaseMonitorActionModelTrackType
                                    .SomeoneElseChangeMyModFile
            });
            // Each created item is converted through GetTrackChangesItemInfo, which looks its
            // drive up again by id rather than reusing the drive name given here.
            return mRes.GetSoapResult(result =>
                result.Result.Select(mItem => GetTrackChangesItemInfo(mItem)
                ));
        }

        public async Task<SoapResult<TrackChangesItemInfo>> GetMonitorItem(int monitorId)
        {
            // Fetches one monitor by its id. The conversion in the next line turns the service
            // model into the app model.
            var mRes = await _apiClient.MonitorsGetAsync(monitorId);
            return mRes.GetSoapResult(result => GetTrackChangesItemInfo(result.Result));
        }

        public async Task<SoapResult<IEnumerable<TrackChangesItemInfo>>> GetMonitorItems()
        {
            // The parameterless overload returns all monitors, each converted the same way as in
            // GetMonitorItem.
            var mRes = await _apiClient.MonitorsGetAsync();
            return mRes.GetSoapResult(result => result.Result.Select(mItem => GetTrackChangesItemInfo(mItem)));
        }

        /// <summary>
        /// Queries monitor activity with the given filter, sort and page. The sort field, sort
        /// direction and action filter are translated to API enums before the call.
        /// </summary>
        public async Task<SoapResult<IEnumerable<TrackChangesActivityInfo>>> GetMonitorActivity(
            TrackChangesActivityFilterData filterData, TrackChangesActivitySortingData sortingData, int pageNumber)
        {

            Field? field;

            // The enum's default (zero) value is matched first and sorts by Date. A value matching
            // no case gives null, which is passed on as no sort field.
            switch (sortingData.Field)
            {
                case default(TrackChangesField):
                    field = Field.Date;
                    break;
                case TrackChangesField.Name:
                    field = Field.Name;
                    break;
                case TrackChangesField.Drive:
                    field = Field.Drive;
                    break;
                case TrackChangesField.Location:
                    field = Field.Location;
                    break;
                case TrackChangesField.Action:
                    field = Field.Action;
                    break;
                case TrackChangesField.User:
                    field = Field.User;
                    break;
                default:
                    field = null;
                    break;
            }

            // Anything other than Asc, including an unset value, sorts descending.
            var sortType = sortingData.SortType == TrackChangesSortType.Asc ? SortType.Asc : SortType.Desc;

            
            Action? action;

            // An action outside the six listed cases leaves the filter null, so no action
            // restriction is sent.
            switch (filterData.Action)
            {
                case TrackChangesItemAction.New:
                    action = Action.New;
                    break;
                case TrackChangesItemAction.Modified:
                    action = Action.Modified;
                    break;
                case TrackChangesItemAction.Deleted:
                    action = Action.Deleted;
                    break;
                case TrackChangesItemAction.Unlocked:
                    action = Action.Unlocked;
                    break;
                case TrackChangesItemAction.ShareChanged:
                    action = Action.ShareChanged;
                    break;
                case TrackChangesItemAction.ManageChanged:
                    action = Action.ManageChanged;
                    break;
                default:
                    action = null;
                    break;
            }
            
            // Arguments are positional, so their order must match the client method's signature.
            // The fifth argument is always null, and the page size is fixed at 50 while pageNumber
            // is forwarded as given.
            var mRes = await _apiClient.MonitorsActivityAsync(filterData.DriveItemTrackId, filterData.DriveItemId,
                filterData.UserId,
                filterData.DriveId, null, action,
                filterData.DateFrom, filterData.DateTo, field, sortType, pageNumber, pageSize: 50);

            // Each activity row maps its action by name, with any unmatched value becoming
            // ManageChanged. CreatedAt takes the DateTimeOffset's DateTime, which keeps the clock
            // time and drops the offset. The service's Url becomes Location.
            return mRes.GetSoapResult(result => result.Result.Select(maItem => new TrackChangesActivityInfo
            {
                Action = maItem.Action == MonitorActivityModelAction.New
                    ? TrackChangesItemAction.New
                    : maItem.Action == MonitorActivityModelAction.Modified
                        ? TrackChangesItemAction.Modified
                        : maItem.Action == MonitorActivityModelAction.Deleted
                            ? TrackChangesItemAction.Deleted
                            : maItem.Action == MonitorActivityModelAction.Unlocked
                                ? TrackChangesItemAction.Unlocked
                                : maItem.Action == MonitorActivityModelAction.ShareChanged
                                    ? TrackChangesItemAction.ShareChanged
                                    : TrackChangesItemAction.ManageChanged,
                CreatedAt = maItem.Created.DateTime,
                DriveName = maItem.DriveName,
                Location = maItem.Url,
                Name = maItem.Name,
                Username = maItem.Username
            }));
        }

        /// <summary>
        /// Builds the app model from a service monitor item. If the drive id is unknown to the
        /// provider, sInfo is null. In that case DriveInfo stays null, and no drive prefix is added
        /// to fileUrl. The location is the item's folder relative to the drive's URL.
        /// </summary>
        private TrackChangesItemInfo GetTrackChangesItemInfo(global::DorviVio.Desktop.ApiClient.OpenApi.Client.MonitorItemModel mItem)
        {
            // Looked up once per item, so converting a list queries the provider once for each
            // element.
            var sInfo = _apiDrivesProvider.GetDriveById(mItem.DriveId);
            // Tags stay null, not an empty array, when the service sends no tag collection.
            DocumentTag[] tags = null;
            if (mItem.Tags != null)
            {
                // The array is sized from Count(), then filled by index, copying each tag's
                // category, name and id.
                tags = new DocumentTag[mItem.Tags.Count()];

                for (int i = 0; i < tags.Length; i++)
                {
                    var tag = mItem.Tags.ElementAt(i);
                    tags[i] = new DocumentTag
                    {
                        CategoryId = tag.CategoryId,
                        Name = tag.Name,
                        Id = tag.Id
                    };
                }
            }

            // Stays empty unless the drive URL is known, non-empty and shorter than the folder
            // path.
            string newLocation = "";
            var location = mItem.Url;
            // Strips the file name to leave the folder. For Url "/Docs/Team/a.txt" and Name
            // "a.txt", this leaves "/Docs/Team/", and TrimEnd then gives "/Docs/Team".
            if (location.EndsWith(mItem.Name))
            {
                location = location.Substring(0, location.Length - mItem.Name.Length).TrimEnd('/');
            }

            // The cut position is the length of the drive's URL. With a drive URL of "/Docs" (5
            // characters), "/Docs/Team" gives "/Team".
            if (!string.IsNullOrEmpty(sInfo?.Url) && location.Length > sInfo.Url.Length)
            {
                var startIndex = sInfo.Url.Length;
                // For a root drive URL of "/", length 1 becomes index 0, so "/Team" is kept whole
                // with its leading slash instead of becoming "Team".
                if (sInfo.Url == "/")
                {
                    startIndex -= 1;
                }

                // Takes everything after the drive URL as the relative folder.
                newLocation = location.Substring(startIndex);
            }

            // Track type maps four service values back by name, and any other becomes
            // MyFileChange. Notification type falls back to Weekly. When Actions is null, the
            // null-conditional chain makes the whole expression null, so no action array is built.
            var item = new TrackChangesItemInfo()
            {
                Tags = tags,
                Actions = mItem.Actions?.ToList().ConvertAll(a =>
                {
                    // Any service action not named here becomes ManageChanged.
                    switch (a)
                    {
                        case global::DorviVio.Desktop.ApiClient.OpenApi.Client.actions.ShareChanged:
                            return TrackChangesItemAction.ShareChanged;
                        case global::DorviVio.Desktop.ApiClient.OpenApi.Client.actions.Unlocked:
                            return TrackChangesItemAction.Unlocked;
                        case global::DorviVio.Desktop.ApiClient.OpenApi.Client.actions.Deleted:
                            return TrackChangesItemAction.Deleted;
                        case global::DorviVio.Desktop.ApiClient.OpenApi.Client.actions.Modified:
                            return TrackChangesItemAction.Modified;
                        case global::DorviVio.Desktop.ApiClient.OpenApi.Client.actions.New:
                            return TrackChangesItemAction.New;
                        default:
                            return TrackChangesItemAction.ManageChanged;
                    }
                }).ToArray(),
                TrackType = mItem.TrackType == global::DorviVio.Desktop.ApiClient.OpenApi.Client
                    .MonitorItemModelTrackType.AnyChange
                    ? TrackChangesType.EverythingIsImportant
                    : mItem.TrackType == global::DorviVio.Desktop.ApiClient.OpenApi.Client.MonitorItemModelTrackType
                        .SomeoneElseChange
                        ? TrackChangesType.SomeoneElseChange
                        : mItem.TrackType == global::DorviVio.Desktop.ApiClient.OpenApi.Client.MonitorItemModelTrackType
                            .AnyChangeMyFile
                            ? TrackChangesType.AnyChangeMyFile
                            : mItem.TrackType == global::DorviVio.Desktop.ApiClient.OpenApi.Client
                                .MonitorItemModelTrackType.SomeoneElseChangeMyFile
                                ? TrackChangesType.SomeoneElseChangeMyFile
                                : TrackChangesType.MyFileChange,
                NotificationType = mItem.NotificationType == global::DorviVio.Desktop.ApiClient.OpenApi.Client
                    .MonitorItemModelNotificationType.Instant
                    ? TrackChangesNotificationType.Instant
                    : mItem.NotificationType == global::DorviVio.Desktop.ApiClient.OpenApi.Client
                        .MonitorItemModelNotificationType.Daily
                        ? TrackChangesNotificationType.Daily
                        : TrackChangesNotificationType.Weekly,
                DriveInfo = sInfo == null
                    ? null
                    : new ESDriveInfo()
                    {
                        Access = (StorageAccess)sInfo.Access,
                        Id = sInfo.Id,
                        IsShared = sInfo.IsShared,
                        Name = sInfo.Name
                    },
                fileName = mItem.Name,
                fileUrl = (sInfo != null ? sInfo.DriveId + "://" : "") + mItem.Url,
                CheckedOutAt = mItem.CheckOut?.CheckedOutAt.DateTime,
                CheckedOutBy = mItem.CheckOut?.CheckedOutBy,
                creationTime = mItem.Created.DateTime,
                lastModificationTime = mItem.Modified.DateTime,
                IsEditOnlineSupported = mItem.IsEditOnlineSupported,
                isDirectory = mItem.IsDirectory,
                Location = newLocation,
                ViewSupportStatus = (ViewSupportStatus)mItem.FileViewSupportStatus,
                TrackChangesItemId = mItem.MonitorItemId,
                fileSize = mItem.Size
            };
            return item;
        }
    }
}
