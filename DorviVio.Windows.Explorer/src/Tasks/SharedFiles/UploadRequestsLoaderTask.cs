/*
 * Loads upload requests and the files uploaded to them as shared-files view items.
 * LoadFilesForPath lists the requests themselves as folder items when the path lacks a share id or
 * a path, and with both it lists the files of one request. LoadTopLevelFolders builds a tree with
 * one folder per request title, each holding one folder per recipient, and also puts one item per
 * title in the root's file list. LoadFilesForPath reads through singleton soap handlers, while
 * LoadTopLevelFolders uses the file request API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.CreateFileRequest;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Utils;
using NLog;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;

namespace DorviVio.Windows.Explorer.Tasks.SharedFiles;

public class UploadRequestsLoaderTask : SharedFilesLoaderTask
{
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    private IFileRequestApi _fileRequestApi;

    public UploadRequestsLoaderTask(IFileRequestApi fileRequestApi)
    {
        this._fileRequestApi = fileRequestApi;
    }

    public override async Task<List<SharedFileItem>> LoadFilesForPath(SharedFilesPath path)
    {
        List<SharedFileItem> res = null;

        try
        {
            // If either value is empty the whole request list is read; only with both does the
            // method list one request's files. Errors are logged and leave res null.
            if (string.IsNullOrEmpty(path.ShareId) || string.IsNullOrEmpty(path.Path))
            {
                // These calls run synchronously on singleton handlers, not through
                // _fileRequestApi.
                var result = ShareSoapHandler.Instance.GetUploadRequests();

                if (result != null && result.IsSuccess && result.Result != null)
                {
                    res = new List<SharedFileItem>();

                    result.Result.ForEach(ur =>
                    {
                        res.Add(GetSharedFileItem(ur));
                    });
                }
            }
            else
            {
                // The file list is keyed by the path's ShareId; here only a null result leaves res
                // null, since there is no success flag to check.
                var fileResult = StorageSoapHandler.Instance.GetFilesForUploadRequest(path.ShareId);

                if (fileResult != null)
                {
                    res = new List<SharedFileItem>();

                    fileResult.ForEach(f =>
                    {
                        res.Add(GetSharedFileItem(path, f));
                    });
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        return res;
    }

    /// <summary>
    /// Files have no owner of their own, so the request owner from the path is shown as the user.
    /// The file's URL is its server path, under which its download is recorded.
    /// </summary>
    static SharedFileItem GetSharedFileItem(SharedFilesPath path, ESFileInfo f)
    {
        SharedFileItem item =
            new SharedFileItem(f.FileName, SharedFilesMode.UploadRequests)
            {
                File = new FileItem(f.FileName)
                {
                    FileUrl = f.ServerPath,
                    Size = f.ServerSize,
                    Modified = DateTimeUtil.DateTimeFromUnixTimestamp(f.ServerTime).ToLocalTime()
                },
                User = new UserItem()
                {
                    FullName = path.Owner
                },
                ShareId = path.ShareId,
                Link = f.ServerPath
            };

        return item;
    }

    /// <summary>
    /// A request becomes a folder item titled by its session, with the recipient as an external
    /// user. ShareId carries the numeric request id, Guid the request guid, and Link the request
    /// path.
    /// </summary>
    static SharedFileItem GetSharedFileItem(UploadRequestExtended urp)
    {
        SharedFileItem item =
            new SharedFileItem(urp.Session, SharedFilesMode.UploadRequests)
            {
                File = new FolderItem(urp.Session)
                {
                    Modified = urp.CreatedAt
                },
                User = new UserItem()
                {
                    FullName = urp.RecipientName,
                    Email = urp.RecipientEmail,
                    Mobile = urp.RecipientMobile,
                    RecipientType = RecipientType.External
                },
                ExpireAt = urp.ExpireAt.ToLocalTime(),
                IsNoExpiry = urp.NoExpiry,
                ShareId = urp.RequestId.ToString(),
                Guid = urp.guid.ToString(),
                Link = urp.Path,
                Status = ToUploadRequestStatus(urp.Status),
                TotalFiles = urp.TotalFiles,
                DriveName = urp.DriveName,
                IsDownLevelItem = true,
            };

        return item;
    }

    public override async Task<SharedFolderItem> LoadTopLevelFolders(CreateShareWindowState viewModel)
    {
        SharedFolderItem res = null;

        GetUploadRequestsSoapResult urs = await _fileRequestApi.GetFileRequests();

        if (urs != null && urs.IsSuccess && urs.Result != null)
        {
            // The untitled root holds one folder per distinct request title.
            res = new SharedFolderItem(null, SharedFolderItemType.FileRequestUser);

            urs.Result.ForEach(ur =>
            {
                // Titles match without regard to case. For example, sessions "Docs", "docs" and
                // "Photos" give two request folders, and "Docs" holds two recipient folders.
                // Options and ids come from the first request with each title.
                var folder =
                    res.SharedFolders.FirstOrDefault(r => r.Title.Equals(
                        ur.Session, StringComparison.InvariantCultureIgnoreCase));

                if (folder == null)
                {
                    folder = new SharedFolderItem(ur.Session, SharedFolderItemType.FileRequest)
                    {
                        IsExternal = true,
                        ShareId = ur.guid.ToString(),
                        RequestId = ur.RequestId,
                        FileUrl = ur.Path,
                        Options = new FileRequestOptionsItem(viewModel)
                        {
                            ExpireAt = ur.ExpireAt.ToLocalTime(),
                            IsNoExpiry = ur.NoExpiry,
                            NotificationState = ToNotificationState(ur.NotificationState),
                            FileExtensions = ur.FileExtensions,
                            MaxFileSize = ur.FileSize,
                            MaxNoOfUploads = ur.NumberOfUpload,
                            Title = ur.Session,
                            Status = ToUploadRequestStatus(ur.Status),

                        },
                    };

                    res.SharedFolders.Add(folder);
                    // The root's file list gets one item per distinct title, built from the first
                    // request with that title and kept beside its folder.
                    res.SharedFiles.Add(GetSharedFileItem(ur));
                }

                // Every request adds its own recipient folder, named by the recipient's name, or
                // by email when the name is null.
                var user = new SharedFolderItem(ur.RecipientName ?? ur.RecipientEmail,
                    SharedFolderItemType.FileRequestUser)
                {
                    IsExternal = true,
                    ShareId = ur.guid.ToString(),
                    Recipient = new UserItem()
                    {
                        FullName = ur.RecipientName,
                        Email = ur.RecipientEmail,
                        Mobile = ur.RecipientMobile,
                        RecipientType = RecipientType.External
                    },
                    FileUrl = ur.Path
                };

                folder.SharedFolders.Add(user);
            });
        }

        return res;
    }

    /// <summary>
    /// The requests come in the first service's terms (a new or an old request); the view reads
    /// the second service's: a new request is active, an old one is being purged.
    /// </summary>
    static UploadRequestStatus ToUploadRequestStatus(DorviVio.Windows.Common.EsShare.UploadRequestStatus status)
    {
        // Any status other than NEW, unknown ones included, maps to Purging.
        return status == DorviVio.Windows.Common.EsShare.UploadRequestStatus.NEW ? UploadRequestStatus.Active : UploadRequestStatus.Purging;
    }

    /// <summary>
    /// A request that sends no notification keeps DoNotSend; one that notifies (by SMS or by the
    /// file camera) sends all notifications.
    /// </summary>
    static NotificationState ToNotificationState(DorviVio.Windows.Common.EsShare.NotificationState state)
    {
        // Any value other than DoNotSend becomes SendAll.
        return state == DorviVio.Windows.Common.EsShare.NotificationState.DoNotSend ? NotificationState.DoNotSend : NotificationState.SendAll;
    }
}
