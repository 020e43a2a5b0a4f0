/*
 * Loads shared-storage listings for the managed-folders view. LoadTopLevelFolders fetches all
 * shared storages through the manage API and groups them under one folder per recipient, matched
 * by name ignoring case and by recipient type, then sorts those folders by full name. The static
 * helpers build the view items from a SharedStorage and map recipient types. LoadFilesForPath and
 * LoadFileInfo query the share SOAP handler and return null when the call fails or throws.
 */
using System;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace DorviVio.Windows.Explorer.Tasks.SharedFiles
{
    public class ManagedFoldersLoaderTask : SharedFilesLoaderTask
    {
        private IManageApi _manageApi;
        /// <summary>
        /// SharedIn mode sets the first argument of every GetSharedList call, and the mode is also
        /// passed into each item built from a storage.
        /// </summary>
        private SharedFilesMode mode;

        private static Logger Logger = LogManager.GetCurrentClassLogger();

        public ManagedFoldersLoaderTask(SharedFilesMode mode, IManageApi manageApi)
        {
            this.mode = mode;
            _manageApi = manageApi;
        }

        /// <summary>
        /// Contains no await, so the SOAP call runs on the caller's thread before the task
        /// completes. A ShareId that parses as an int narrows the list to that share; any other
        /// value, including null, lists without a share id. A null Path is sent as an empty string.
        /// </summary>
        public override async Task<List<ViewModel.SharedFiles.SharedFileItem>> LoadFilesForPath(SharedFilesPath path)
        {
            List<ViewModel.SharedFiles.SharedFileItem> files = null;
            try
            {
                GetFileListSoapResult res = null;
                if (int.TryParse(path.ShareId, out var sharedId))
                {
                    res = ShareSoapHandler.Instance.GetSharedList(
                        mode == SharedFilesMode.SharedIn, path.Path ?? "",
                        sharedId,
                        null,
                        path.IsFilterOutShareToSender,
                        false
                    );
                }
                else
                {
                    res = ShareSoapHandler.Instance.GetSharedList(
                        mode == SharedFilesMode.SharedIn, path.Path ?? "",
                        null, null,
                        path.IsFilterOutShareToSender,
                        false
                    );
                }
                // A null response, a failed one or a null Result leaves files null; exceptions are
                // logged and also give null.
                if (res != null && res.IsSuccess && res.Result != null)
                {
                    files = new List<ViewModel.SharedFiles.SharedFileItem>();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return files;
        }

        /// <summary>
        /// ExpiryAt is converted to local time. DriveName falls back to the storage name when no
        /// DriveInfo is attached, and the storage URL serves as both the folder's FileUrl and the
        /// Link.
        /// </summary>
        public static ViewModel.SharedFiles.SharedFileItem GetSharedFileItem(SharedStorage sharedStorage, SharedFilesMode mode)
        {
            return new ViewModel.SharedFiles.SharedFileItem(sharedStorage.StorageName, mode)
            {
                File = new FolderItem(sharedStorage.StorageName)
                {
                    FileUrl = sharedStorage.StorageUrl
                },
                User = GetSharedItemRecipient(sharedStorage, mode),
                ExpireAt = sharedStorage.ExpiryAt.ToLocalTime(),
                IsNoExpiry = sharedStorage.NoExpiry,
                IsViewOnly = sharedStorage.Access == StorageAccess.ViewOnly,
                ShareId = sharedStorage.SharedStorageId.ToString(),
                Link = sharedStorage.StorageUrl,
                Access = sharedStorage.Access,
                DriveName = sharedStorage.DriveInfo?.Name ?? sharedStorage.StorageName,
                Location = sharedStorage.Location
            };
        }

        public static UserItem GetSharedItemRecipient(SharedStorage sharedStorage, SharedFilesMode mode)
        {
            // RecipientName fills both FullName and UserName.
            return new UserItem(null)
            {
                FullName = sharedStorage.RecipientName,
                UserName = sharedStorage.RecipientName,
                UserId = sharedStorage.RecipientId,
                RecipientType = SharedStorageRecipientTypeToRecipientType(sharedStorage.RecipientType),
            };
        }

        /// <summary>
        /// Looks up share entries for a single file URL with the filter flag set, and follows the
        /// same null rules as LoadFilesForPath.
        /// </summary>
        public List<ViewModel.SharedFiles.SharedFileItem> LoadFileInfo(string fileUrl)
        {
            List<ViewModel.SharedFiles.SharedFileItem> files = null;
            try
            {
                var res = ShareSoapHandler.Instance.GetSharedList(mode == SharedFilesMode.SharedIn, null, null, fileUrl, true, false);
                if (res != null && res.IsSuccess && res.Result != null)
                {
                    files = new List<ViewModel.SharedFiles.SharedFileItem>();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return files;
        }

        /// <summary>
        /// Creates recipients folder structure from server share info
        /// Only works for SharedInOutUser
        /// </summary>
        public override async Task<SharedFolderItem> LoadTopLevelFolders(CreateShareWindowState viewModel)
        {
            SharedFolderItem res = null;
            // A null or failed response makes the method return null rather than an empty root.
            var shareUsersRes = await _manageApi.GetSharedStorages();
            if (shareUsersRes != null && shareUsersRes.IsSuccess && shareUsersRes.Result != null)
            {
                res = new SharedFolderItem(null, SharedFolderItemType.SharedInOutUser);
                shareUsersRes.Result.ForEach(f =>
                {
                    var userName = f.RecipientName;
                    var recipType = SharedStorageRecipientTypeToRecipientType(f.RecipientType);
                    // The grouping key is the name compared ignoring case plus the recipient type,
                    // so a user and a group with the same name get separate folders. For example,
                    // users "Ann" and "ann" share one folder titled with the first spelling seen.
                    var folder = res.SharedFolders.FirstOrDefault(r => r.Title.Equals(userName, System.StringComparison.InvariantCultureIgnoreCase) && r.Recipient.RecipientType == recipType);
                    if (folder == null)
                    {
                        folder = new SharedFolderItem(userName, SharedFolderItemType.SharedInOutUser)
                        {
                            Recipient = GetSharedItemRecipient(f, mode),
                        };
                        res.SharedFolders.Add(folder);
                    }
                    folder.FolderType = FolderItemType.ManagedFolders;
                    var file = GetSharedFileItem(f, mode);
                    // Links each file back to the recipient folder that holds it.
                    file.File.Parent = folder;
                    folder.SharedFiles.Add(file);
                });
                // Sorted into a separate list first, then the existing SharedFolders collection is
                // cleared and refilled, so it is reordered in place rather than replaced.
                var sortedFolders = res.SharedFolders.OrderBy(u => u.Recipient.FullName).ToList();
                res.SharedFolders.Clear();
                foreach (var sortedFolder in sortedFolders)
                    res.SharedFolders.Add(sortedFolder);
            }
            return res;
        }

        public static RecipientType SharedStorageRecipientTypeToRecipientType(SharedStorageRecipientType srt)
        {
            // Any value other than Group, User or Contact maps to RecipientType.None.
            return srt switch
            {
                SharedStorageRecipientType.Group => RecipientType.Group,
                SharedStorageRecipientType.User => RecipientType.User,
                SharedStorageRecipientType.Contact => RecipientType.Contact,
                _ => RecipientType.None,
            };
        }
    }
}
