/*
 * Loads shares made to or by the user through the share API and turns each file record into view
 * items. LoadFilesForPath lists one share's contents, LoadFileInfo fetches a shared-out path
 * synchronously, and LoadTopLevelFolders groups every share under one folder per counterpart user.
 * The constructor's mode picks the counterpart: the owner for shared-in, the recipient otherwise.
 * The first two loaders log errors and return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;

namespace DorviVio.Windows.Explorer.Tasks.SharedFiles;

public class SharedInOutLoaderTask : SharedFilesLoaderTask
{
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    private IShareApi _shareApi;

    SharedFilesMode mode;

    public SharedInOutLoaderTask(SharedFilesMode mode, IShareApi shareApi)
    {
        this.mode = mode;
        this._shareApi = shareApi;
    }

    public override async Task<List<SharedFileItem>> LoadFilesForPath(SharedFilesPath path)
    {
        List<SharedFileItem> res = null;

        try
        {
            int shareId;
            // A ShareId that does not parse as an int, null included, throws; the catch below logs
            // it, so the method returns null.
            if (!int.TryParse(path.ShareId, out shareId))
            {
                throw new ArgumentException("shareId must be not null!");
            }

            // A null path is sent as an empty string, and the same shared-in call is made whatever
            // the mode.
            var sharedOutResult = await _shareApi.GetSharedInList(path.Path ?? "", shareId);

            // res stays null when the call fails or returns no list, so a caller can tell failure
            // (null) from an empty share (empty list).
            if (sharedOutResult != null && sharedOutResult.IsSuccess && sharedOutResult.Result != null)
            {
                res = new List<SharedFileItem>();

                sharedOutResult.Result.ForEach(f =>
                {
                    res.Add(GetSharedFileItem(f, mode));
                });
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        return res;
    }

    /// <summary>
    /// Folders become a FolderItem without a size, and files become a FileItem sized by file_size.
    /// The link serves as both the file URL and the share link. Expiry turns into local time, OTP
    /// is set when a mobile number is present, and shared-in items are marked as down-level and as
    /// group items.
    /// </summary>
    public static SharedFileItem GetSharedFileItem(FilePropertyExtended fp, SharedFilesMode mode)
    {
        var item =
            new SharedFileItem(fp.file_name, mode)
            {
                File = fp._IsFolder
                        ? new FolderItem(fp.file_name)
                        {
                            Modified = fp.file_modified,
                            FileUrl = fp.link
                        }
                        : new FileItem(fp.file_name)
                        {
                            Size = fp.file_size,
                            Modified = fp.file_modified,
                            FileUrl = fp.link
                        },                
                User = GetSharedItemRecipient(fp, mode),
                ExpireAt = fp.expire_at.ToLocalTime(),
                IsNoExpiry = fp.noExpiry,
                IsOtp = !String.IsNullOrEmpty(fp.mobileNumber),
                NotificationState = fp.NotificationState,
                NumberOfDownload = fp.numberOfDownload,
                RemainingDownloads = fp.remainingDownloads,
                IsViewOnly = fp.mode == Common.EsShare.ShareMode.ViewOnly,
                ShareId = fp.share_id,
                Link = fp.link,
                ViewSupportStatus = fp.ViewSupportStatus,
                IsDownLevelItem = SharedFilesMode.SharedIn == mode,
                IsGroupItem = SharedFilesMode.SharedIn == mode
            };

        // A folder gets a size only when the server supports folder sizes and reports a positive
        // one. For example, file_size 4096 sets both ServerSize and Size to 4096, while 0 leaves
        // them as FolderItem sets them.
        if (fp._IsFolder && Common.Services.LoginStatusProvider.Instance.LoginFeatures.IsSupportFolderSize
            && fp.file_size > 0)
        {
            item.File.ServerSize = fp.file_size;
            item.File.Size = fp.file_size;
        }

        return item;
    }

    /// <summary>
    /// Names always come from the owner fields, and the email falls back to owner when ownerEmail
    /// is null. Mobile and id come from the owner for shared-in and from the recipient for other
    /// modes.
    /// </summary>
    public static UserItem GetSharedItemRecipient(FilePropertyExtended fp, SharedFilesMode mode)
    {
        var item = new UserItem()
        {
            FullName = fp.ownerFullName,
            Email = fp.ownerEmail ?? fp.owner,
            UserName = fp.owner,
            Mobile = (mode == SharedFilesMode.SharedIn ? fp.mobileNumber : fp.recipientNumber),
            UserId = (mode == SharedFilesMode.SharedIn ? fp.owner_id : fp.recipientId),
            RecipientType = ShareRecipientTypeToRecipientType(fp.RecipientType, fp._IsExternal)
        };

        return item;
    }

    /// <summary>
    /// Blocks on GetSharedOutPath. For any mode but shared-out, or when the call fails, the error
    /// is logged and null is returned.
    /// </summary>
    public List<SharedFileItem> LoadFileInfo(string storageName, string fileUrl)
    {
        List<SharedFileItem> res = null;

        try
        {
            if (mode == SharedFilesMode.SharedOut)
            {
                var result = _shareApi.GetSharedOutPath(storageName, fileUrl).Result;

                if (result != null && result.IsSuccess && result.Result != null)
                {
                    res = new List<SharedFileItem>();

                    result.Result.ForEach(f =>
                    {
                        res.Add(GetSharedFileItem(f, mode));
                    });
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        return res;
    }

    /// <summary>
    /// Only shared-in and shared-out call the API; any other mode builds an empty list with error
    /// code 0.
    /// </summary>
    public override async Task<SharedFolderItem> LoadTopLevelFolders(CreateShareWindowState viewModel)
    {
        SharedFolderItem res = null;

        GetFileListSoapResult sharedInOut;

        if (mode == SharedFilesMode.SharedIn)
        {
            sharedInOut = await _shareApi.GetSharedIn();
        }
        else if (mode == SharedFilesMode.SharedOut)
        {
            sharedInOut = await _shareApi.GetSharedOut();
        }
        else
        {
            sharedInOut = new GetFileListSoapResult() { ErrorCode = 0, Result = new List<FilePropertyExtended>() };
        }

        if (sharedInOut != null && sharedInOut.IsSuccess && sharedInOut.Result != null)
        {
            res = new SharedFolderItem(null, SharedFolderItemType.SharedInOutUser);

            sharedInOut.Result.ForEach(f =>
            {
                var userName = f.OwnerName;
                var userId = mode == SharedFilesMode.SharedIn ? f.owner_id : f.recipientId;

                // Records are grouped by counterpart id: owner_id for shared-in, recipientId
                // otherwise. For example, shared-in records from owners 5, 7 and 5 give two user
                // folders, and the first holds two files. A folder's title and recipient come from
                // the first record with that id.
                var folder = res.SharedFolders.FirstOrDefault(r => r.Recipient.UserId == userId);

                if (folder == null)
                {
                    folder = new SharedFolderItem(userName, SharedFolderItemType.SharedInOutUser)
                    {
                        IsExternal = f._IsExternal,
                        Recipient = GetSharedItemRecipient(f, mode)
                    };
                    if (mode == SharedFilesMode.SharedOut || mode == SharedFilesMode.ShareApprovalPending)
                    {
                        folder.FolderType = FolderItemType.SharedOut;
                    }
                    res.SharedFolders.Add(folder);
                }

                var fileItem = GetSharedFileItem(f, mode);
                fileItem.File.Parent = folder;
                folder.SharedFiles.Add(fileItem);
            });
        }

        return res;
    }

    /// <summary>
    /// External USER maps to External and other external types to ExternalGroup; internal USER maps
    /// to UserMode and other internal types to Group.
    /// </summary>
    static RecipientType ShareRecipientTypeToRecipientType(
        Common.EsShare2.ShareRecipientType recipType, bool isExternal)
    {
        if (isExternal)
        {
            if (recipType == ShareRecipientType.USER)
            {
                return RecipientType.External;
            }

            return RecipientType.ExternalGroup;
        }
        else
        {
            if (recipType == ShareRecipientType.USER)
            {
                return RecipientType.UserMode;
            }

            return RecipientType.Group;
        }
    }
}
