using System;
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    /// <summary>Changes a monitor is set to report.</summary>
    public enum Actions
    {
        New = 0,
        Modified = 1,
        Deleted = 2,
        Unlocked = 3,
        ShareChanged = 4,
        ManageChanged = 5,
    }

    /// <summary>Changes a monitor reports, as the service lists them on a monitor item.</summary>
    public enum actions
    {
        New = 0,
        Modified = 1,
        Deleted = 2,
        Unlocked = 3,
        ShareChanged = 4,
        ManageChanged = 5,
    }

    /// <summary>The change to filter monitor activity by.</summary>
    public enum Action
    {
        New = 0,
        Modified = 1,
        Deleted = 2,
        Unlocked = 3,
        ShareChanged = 4,
        ManageChanged = 5,
    }

    public enum MonitorActivityModelAction
    {
        New = 0,
        Modified = 1,
        Deleted = 2,
        Unlocked = 3,
        ShareChanged = 4,
        ManageChanged = 5,
    }

    public enum BaseMonitorActionModelNotificationType
    {
        Instant = 0,
        Daily = 1,
        Weekly = 2,
    }

    public enum MonitorItemModelNotificationType
    {
        Instant = 0,
        Daily = 1,
        Weekly = 2,
    }

    public enum SortType
    {
        Asc = 0,
        Desc = 1,
    }

    public class MonitorItemModel : ForeignDriveItemModel
    {
        public int MonitorItemId { get; set; }

        public DriveItemCheckOutModel CheckOut { get; set; }

        public IEnumerable<actions> Actions { get; set; }

        public MonitorItemModelTrackType TrackType { get; set; }

        public MonitorItemModelNotificationType NotificationType { get; set; }
    }

    public class MonitorItemResult : ESResult
    {
        public MonitorItemModel Result { get; set; }
    }

    public class MonitorItemsResult : ESResult
    {
        public IEnumerable<MonitorItemModel> Result { get; set; }
    }

    public class CreateMonitorItemsModel
    {
        public string DriveId { get; set; }

        public IEnumerable<string> Items { get; set; }

        public IEnumerable<Actions> Actions { get; set; }

        public BaseMonitorActionModelNotificationType NotificationType { get; set; }

        public BaseMonitorActionModelTrackType TrackType { get; set; }
    }

    public class UpdateMonitorItemsModel
    {
        public IEnumerable<int> MonitorItemIds { get; set; }

        public IEnumerable<Actions> Actions { get; set; }

        public BaseMonitorActionModelNotificationType NotificationType { get; set; }

        public BaseMonitorActionModelTrackType TrackType { get; set; }
    }

    public class DeleteMonitorItemsModel
    {
        public IEnumerable<int> MonitorItemIds { get; set; }
    }

    public class MonitorActivityModel
    {
        public MonitorActivityModelAction Action { get; set; }

        public DateTimeOffset Created { get; set; }

        public string DriveName { get; set; }

        public string Url { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }
    }

    public class MonitorActivityResult : ESResult
    {
        public IEnumerable<MonitorActivityModel> Result { get; set; }
    }
}
