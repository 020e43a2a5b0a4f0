using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    public class UserOperationListModel
    {
        public string Name { get; set; }

        public int Progress { get; set; }

        public UserOperationListModelType Type { get; set; }

        public UserOperationListModelStatus Status { get; set; }
    }

    public class GetUserOperationResult : ESResult
    {
        public UserOperationListModel Result { get; set; }
    }

    /// <summary>
    /// What a finished background operation left: its own result and the item it made, if any.
    /// </summary>
    public class GetUserOperationOutcomeResult : ESResult
    {
        public ESResult Result { get; set; }

        public BaseDriveItemModel Item { get; set; }
    }

    public class AppVersionModel
    {
        public string VersionName { get; set; }

        public string Url { get; set; }

        public string Changes { get; set; }
    }

    public class GetUpdatesResult : ESResult
    {
        public string TransactionId { get; set; }

        public AppVersionModel Result { get; set; }
    }

    public class UpdateChannelModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }
    }

    public class GetUpdateChannelsResult : ESResult
    {
        public IEnumerable<UpdateChannelModel> Result { get; set; }
    }
}
