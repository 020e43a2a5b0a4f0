/*
 * Maps drive listing results from the generated client types onto the app's drive item model.
 * Nested check-out and tag data become new app objects, and two status values are cast across to
 * app enums. The casts convert by numeric value, so both sides' values must line up member for
 * member.
 */
using DorviVio.Desktop.ApiClient.Model.Drive;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using System.Collections.Generic;
using System.Linq;
using DriveItemModel = DorviVio.Desktop.ApiClient.Model.Drive.DriveItemModel;

namespace DorviVio.Desktop.ApiClient.OpenApi.Extension
{
    public static class DriveApiClientExtension
    {
        /// <summary>
        /// Every entry of Result is converted in order, and an empty Result gives an empty list.
        /// ToList throws ArgumentNullException if Result is null.
        /// </summary>
        public static IEnumerable<DriveItemModel> ToDriveItemsModel(this DriveItemsResult driveItemsResult)
        {
            return driveItemsResult.Result.ToList()
                                          .ConvertAll(d => d.ToDriveItemModel());
        }

        /// <summary>
        /// The parameter is the generated client type of the same name, which the alias above hides
        /// from the return type.
        /// </summary>
        public static DriveItemModel ToDriveItemModel(this Client.DriveItemModel driveItem)
        {
            // CheckOut and Tags map to null when they are null; a null Tags becomes null rather
            // than an empty list. Every other field is copied or cast directly.
            var model = new DriveItemModel()
            {
                Checkout = driveItem.CheckOut == null ? null : new DocumentItemCheckoutStatusModel()
                {
                    CheckedOutAt = driveItem.CheckOut.CheckedOutAt,
                    CheckedOutBy = driveItem.CheckOut.CheckedOutBy,
                    IsLocked = driveItem.CheckOut.IsLocked
                },
                Created = driveItem.Created,
                FavoriteId = driveItem.FavoriteId,
                FileRequestFolderStatus = (FileRequestFolderStatus?)driveItem.FileRequestFolderStatus,
                FileType = driveItem.FileType,
                IsDirectory = driveItem.IsDirectory,
                IsEditOnlineSupported = driveItem.IsEditOnlineSupported,
                IsManaged = driveItem.IsManaged,
                IsShared = driveItem.IsShared,
                IsThumbnailsSupported = driveItem.IsThumbnailsSupported,
                Modified = driveItem.Modified,
                ModifiedBy = driveItem.ModifiedBy,
                MonitorReferenceId = driveItem.MonitorReferenceId,
                Name = driveItem.Name,
                PreviewSupport = (DocumentItemModelPreviewSupport)driveItem.FileViewSupportStatus,
                Size = driveItem.Size,
                Tags = driveItem.Tags?.ToList()?.ConvertAll(t => new DocumentTagModel()
                {
                    CategoryId = t.CategoryId,
                    Id = t.Id,
                    Name = t.Name
                }),
                Url = driveItem.Url,
                WorkflowPermissionApprovalId = driveItem.WorkflowPermissionApprovalId,
                WorkflowShareApprovalId = driveItem.WorkflowShareApprovalId
            };

            return model;
        }
    }
}
