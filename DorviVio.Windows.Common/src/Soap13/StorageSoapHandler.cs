/*
 * Bridges the client's SOAP-style storage calls to a REST drive API. Each public method resolves
 * the drive name to an id through the drives provider, converts the client-relative path with
 * GetServerPath, and makes one API call. It then maps the response into the matching SOAP result
 * type, mostly through GetSoapResult, whose callback fills the result fields. Items returned as
 * DriveItemModel go through the shared GetESFileInfo, which builds ServerPath from the drive id,
 * "://" and the item url. Chunked uploads are split into UploadFilePart calls, each returning a
 * (part number, MD5) pair of the shape FinishPartialUpload commits; GetFileHash and
 * CancelPartialUpload act on the parts already stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Web.Services.Description;
using System.Xml.Schema;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Model.Drive;
using DorviVio.Desktop.ApiClient.Model.Versions;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Desktop.ApiClient.OpenApi.Exception;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsMobile;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Utils;
using FileResult = DorviVio.Desktop.ApiClient.OpenApi.Client.FileResult;
using FileSlice = System.Tuple<int, string>;
using GetFilesResult = DorviVio.Windows.Common.Data.GetFilesResult;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;
using StorageVersionInfo = DorviVio.Windows.Common.EsMobile.StorageVersionInfo;

namespace DorviVio.Windows.Common.Soap13
{
    /// <summary>
    /// Implements both the file versions and the drive files interfaces over four injected clients.
    /// It keeps no state of its own beyond those references, which are set once in the constructor.
    /// </summary>
    public class StorageSoapHandler : IFileVersionsApi, IDriveFilesApi
    {
        /// <summary>
        /// Turns drive names into ids and ids back into drive records. Every method starts with it,
        /// and any result carrying a ServerPath needs the record's DriveId.
        /// </summary>
        private readonly IApiDrivesProvider _drivesProvider;
        /// <summary>
        /// Used only by GetVersions.
        /// </summary>
        private readonly IFileVersionsApiClient _fileVersionsApiClient;
        /// <summary>
        /// Used only by GetFiles, the one listing call that does not go through the generated
        /// client.
        /// </summary>
        private readonly IDriveApiClient _driveApiClient;
        /// <summary>
        /// Generated OpenApi client behind every other operation; its responses are wrapped with
        /// GetSoapResult or read directly.
        /// </summary>
        private readonly DorviVio.Desktop.ApiClient.OpenApi.Client.ApiClient _apiClient;

        /// <summary>
        /// The four dependencies are stored exactly as given, with no null checks, so a missing one
        /// only shows up when a method first uses it.
        /// </summary>
        public StorageSoapHandler(IApiDrivesProvider drivesProvide, IFileVersionsApiClient fileVersionsApiClient, IDriveApiClient driveApiClient, DorviVio.Desktop.ApiClient.OpenApi.Client.ApiClient apiClient)
        {
            _drivesProvider = drivesProvide;
            _fileVersionsApiClient = fileVersionsApiClient;
            _driveApiClient = driveApiClient;
            _apiClient = apiClient;
        }

    
        /// <summary>
        /// Lists the stored versions of one file. Each server version is copied field by field into
        /// a StorageVersionInfo and wrapped in StorageVersionInfoExtended. RealSize holds the size
        /// text from FSUtil.FormatSize, while Size keeps the raw number. The response does not pass
        /// through GetSoapResult; only Result is set.
        /// </summary>
        public async Task<GetVersionsSoapResult> GetVersions(string driveName, string relPath)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var rv = await _fileVersionsApiClient.GetVersions(driveId, apath);
            // ToList followed by ConvertAll keeps the server's order and makes one entry per
            // version returned.
            var rvRes = rv.ToList().ConvertAll(v =>
            {
                var storageVersionInfo = new StorageVersionInfo
                {
                    Created    = v.Created,
                    Modified   = v.Modified,
                    Notes      = v.Notes,
                    Owner      = v.Owner,
                    Size       = v.Size,
                    Version    = v.Version,
                };

                return new StorageVersionInfoExtended(storageVersionInfo)
                {
                    RealSize = GalsaRio.Common.Utils.FSUtil.FormatSize(v.Size)
                };

            });

            return new GetVersionsSoapResult
            {
                Result = rvRes,
            };
        }

        /// <summary>
        /// Asks the server to restore one version of the file. versionNo is passed on as the string
        /// it arrived as, and the yes/no result is copied straight from the response's Result.
        /// </summary>
        public async Task<YesNoSoapResult> RestoreVersion(string driveName, string relPath, string versionNo)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var rvRes = await _apiClient.VersionsRestoreAsync(driveId,apath,versionNo);
            return rvRes.GetSoapResult<YesNoSoapResult>(result =>
            {
                result.Result = rvRes.Result;
            });
        }

        /// <summary>
        /// returns files of the specified in the drive folder
        /// </summary>
        /// <param name="driveName"></param>
        /// <param name="relPath"></param>
        /// <returns></returns>
        public async Task<GetFilesResult> GetFiles(string driveName, string relPath)
        {
            // The id is resolved once and reused for both the listing call and GetDriveById, so
            // ServerPath below uses the record of the same drive the files came from.
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var rv = await _driveApiClient.GetFiles(driveId, apath);
            var drive = _drivesProvider.GetDriveById(driveId);

            // Entries are built inline rather than through GetESFileInfo because the drive client
            // returns its own item model, whose enums are named (Active, Purging, Supported,
            // SizeLimitReached) instead of numbered. The field mapping otherwise matches
            // GetESFileInfo, and it also sets IsComplete to true, which GetESFileInfo leaves
            // unset.
            return new GetFilesResult()
            {
                Files = rv.ToList().ConvertAll(f =>
                {
                    return new ESFileInfo()
                    {
                        CheckedOutLock = f.Checkout?.IsLocked ?? false,
                        CheckOutBy = f.Checkout?.CheckedOutBy,
                        FavoriteId = f.FavoriteId,
                        FileName = f.Name,
                        RelativePath = f.Url,

                        FRFolderStatus = f.FileRequestFolderStatus switch
                        {
                            FileRequestFolderStatus.Active => UploadRequestStatus.Active,
                            FileRequestFolderStatus.Purging => UploadRequestStatus.Purging,
                            _ => null,
                        },

                        IsEditOnlineSupported = f.IsEditOnlineSupported,
                        IsFolder = f.IsDirectory,
                        IsShared = f.IsShared,
                        IsSharedAsDrive = f.IsManaged,

                        ServerCreationTime = f.Created.ToUnixTimeSeconds(),
                        ServerPath = drive.DriveId.ToString() + "://" + f.Url ,
                        ServerSize = f.Size,
                        ServerTime = f.Modified.ToUnixTimeSeconds(),

                        Tags = f.Tags?.ToList()
                            .ConvertAll(t => new DocumentTag()
                               {
                                   CategoryId = t.CategoryId,
                                   Id = t.Id,
                                   Name = t.Name,
                               }),
                        TrackChangesReferenceId = f.MonitorReferenceId,
                        ViewSupportStatus = f.PreviewSupport switch
                        {
                            DocumentItemModelPreviewSupport.Supported => ViewSupportStatus.Full,
                            DocumentItemModelPreviewSupport.SizeLimitReached => ViewSupportStatus.Limited,
                            _ => ViewSupportStatus.None,
                        },
                        WorkflowPermissionReferenceId = f.WorkflowPermissionApprovalId,
                        WorkflowReferenceId = f.WorkflowShareApprovalId,

                        IsComplete = true,
                    };
                })
            };
        }

        /// <summary>
        /// Returns the change events under a path after sinceEventId, which is handed to the server
        /// unchanged, null included. LastEventId is copied from the response as is.
        /// </summary>
        public async Task<GetSyncEventsResult> GetFilesChanges(string driveName, string relPath, int? sinceEventId)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            
            var rv = await _apiClient.DriveItemsChangesAsync(driveId, apath, sinceEventId);
            var drive = _drivesProvider.GetDriveById(driveId);

            return new GetSyncEventsResult()
            {
                LastEventId = rv.LastEventId,

                Events = rv.Result.ToList()
                    .ConvertAll(f =>
                    new SyncFileInfo()
                    {
                        EventId = f.EventId ?? 0,
                        EventTime = f.EventDate?.DateTime ?? DateTime.MinValue,
                        EventUser = f.EventUser,
                        EventAction = f.EventAction == DriveItemChangeModelEventAction._0 ? SyncFileInfoAction.Modify :
                            f.EventAction == DriveItemChangeModelEventAction._1 ? SyncFileInfoAction.Delete : SyncFileInfoAction.Create,

                        OldUrl = drive.DriveId.ToString() + "://" + f.OldUrl,

                        FileName = f.Name,
                        RelativePath = f.Url,
                        IsFolder = f.IsDirectory,
                        ServerCreationTime = f.Created.ToUnixTimeSeconds(),
                        ServerPath = drive.DriveId.ToString() + "://" + f.Url,
                        ServerSize = f.Size,
                        ServerTime = f.Modified.ToUnixTimeSeconds(),

                        IsComplete = true,
                    })
            };
        }

        /// <summary>
        /// rename single file or folder
        /// </summary>
        /// <param name="driveName"></param>
        /// <param name="oldPath"></param>
        /// <param name="newPath"></param>
        /// <returns></returns>
        public async Task<EventIdSoapResult> Rename(string driveName, string oldPath, string newPath)
        {
            // A rename is sent as a move within one drive: no DestinationDriveId is set, and the
            // request is marked as already confirmed by the user.
            var driveId = _drivesProvider.GetDriveId(driveName);
            var oapath = ApiDrivesProvider.GetServerPath(oldPath);

            var rvRes = await _apiClient.DriveItemsCopymoveAsync(driveId, new CopyMoveItemsModel()
            {
                IsMove = true,
                IsUserConfirmed = true,
                Items = new CopyMoveItemInfo[]
                {
                    new CopyMoveItemInfo()
                    {
                        // The move is sent with both paths converted by GetServerPath. Only the
                        // first returned event id and item name are read back.
                        DestinationPath = ApiDrivesProvider.GetServerPath(newPath),
                        SourcePath = oapath,
                    }
                }
            });

            // Both fields stay null when the server returns no event ids or no items, because
            // every read goes through null-conditional calls.
            return rvRes.GetSoapResult<EventIdSoapResult>(result =>
            {
                result.EventId = rvRes.EventIds?.FirstOrDefault();
                result.Result = rvRes.Result?.FirstOrDefault()?.Name;
            });
        }

        /// <summary>
        /// delete files or folders
        /// </summary>
        /// <param name="driveName"></param>
        /// <param name="relPath"></param>
        /// <param name="confirmed"></param>
        /// <returns></returns>
        public async Task<DeleteSoapResult> Delete(string driveName, string relPath, bool confirmed)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);

            // The path is split at its last "/": "a/b/c.txt" gives parent "a/b" and name "c.txt".
            // A path with no slash leaves parent empty and deletes the whole path as the name.
            var parent = "";
            var deletefn = apath;
            if(apath.IndexOf("/") != -1)
            {
                parent = apath.Substring(0, apath.LastIndexOf("/"));
                deletefn = apath.Substring(parent.Length + 1);
            }

            // The server receives the parent folder as the path and the single leaf name as the
            // item list. confirmed is passed through, so an unconfirmed call can come back with
            // prompts instead of deleting.
            var dRes = await _apiClient.DriveItemsDeleteAsync(driveId, parent, new DeleteDriveItemsModel()
            {
                IsUserConfirmed = confirmed,
                Items = new string[] { deletefn },
            });

            // PromptMessage is null when the server sends no prompts. Otherwise only the messages
            // of the first prompt entry are used, joined with "\n".
            return dRes.GetSoapResult<DeleteSoapResult>(result =>
            {
                result.EventId = dRes.EventIds?.FirstOrDefault();
                result.PromptMessage = dRes.Prompts == null || !dRes.Prompts.Any() ? null :
                    string.Join("\n", dRes.Prompts.FirstOrDefault().Value?.ToList().ConvertAll(e => e.Message));
            });
        }

        /// <summary>
        /// Always throws NotSupportedException without calling the server.
        /// </summary>
        public async Task<DeleteSoapResult> DeleteFolder12(string driveName, string relPath, bool confirmed)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the metadata of a single item. A null Result is passed on as null instead of
        /// reaching GetESFileInfo, which would dereference it.
        /// </summary>
        public async Task<GetFileInfoSoapResult> GetFileInfo(string driveName, string relPath)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var fiRes = await _apiClient.DriveItemsInfoAsync(driveId, apath);
            
            return fiRes.GetSoapResult<GetFileInfoSoapResult>(result =>
            {
                // The drive record is looked up inside the callback, only when a result is being
                // built.
                var drive = _drivesProvider.GetDriveById(driveId);
                result.Result = fiRes.Result == null ? null : GetESFileInfo(fiRes.Result, drive);
            });
        }

        /// <summary>
        /// Checks a file back in with the given notes; retainCheckout becomes RetainCheckOut. The
        /// item returned by the server is converted through GetESFileInfo.
        /// </summary>
        public async Task<GetFileInfoSoapResult> CheckInFile(string driveName, string relPath, string notes, bool retainCheckout)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var ciRes = await _apiClient.DriveItemsCheckoutPutAsync(driveId, apath, new CheckInDriveFileModel()
            {
                Notes = notes,
                RetainCheckOut = retainCheckout,
            });

            return ciRes.GetSoapResult<GetFileInfoSoapResult>(result =>
            {
                var drive = _drivesProvider.GetDriveById(driveId);
                result.Result = GetESFileInfo(ciRes.Result, drive);
            });
        }

        /// <summary>
        /// Checkout is the post variant of the checkout call and sends no body. The updated item
        /// comes back through GetESFileInfo.
        /// </summary>
        public async Task<GetFileInfoSoapResult> CheckOutFile(string driveName, string relPath)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var coRes = await _apiClient.DriveItemsCheckoutPostAsync(driveId, apath);

            return coRes.GetSoapResult<GetFileInfoSoapResult>(result =>
            {
                var drive = _drivesProvider.GetDriveById(driveId);
                result.Result = GetESFileInfo(coRes.Result, drive);
            });
        }

        /// <summary>
        /// Undoing a checkout uses the delete variant of the same checkout call, while check-in
        /// uses put. The item's state afterwards is returned the same way as for the other two.
        /// </summary>
        public async Task<GetFileInfoSoapResult> UndoCheckOutFile(string driveName, string relPath)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var ucoRes = await _apiClient.DriveItemsCheckoutDeleteAsync(driveId, apath);
            
            return ucoRes.GetSoapResult<GetFileInfoSoapResult>(result =>
            {
                var drive = _drivesProvider.GetDriveById(driveId);
                result.Result = GetESFileInfo(ucoRes.Result, drive);
            });
        }

        /// <summary>
        /// Discards uncommitted uploaded parts for the path, sending an empty model. The server's
        /// Result is turned into text with ToString.
        /// </summary>
        public async Task<StringSoapResult> CancelPartialUpload(string driveName, string relPath)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);

            var cpuRes = await _apiClient.DriveItemsPartialDeleteAsync(driveId, apath, new DeleteDriveUncommitedUploadsModel());

            return cpuRes.GetSoapResult<StringSoapResult>(result =>
            {
                result.Result = cpuRes.Result.ToString();
            });
        }

        /// <summary>
        /// Commits previously uploaded parts as one file. Each FileSlice pair (Item1 part number,
        /// Item2 MD5) becomes a FilePartModel, which matches what UploadFilePart returns. The
        /// upload is sent as a full file, with IsDelta and IsFileSignature both false.
        /// </summary>
        public async Task<FinishPartialUploadSoapResult> FinishPartialUpload(string driveName, string relPath, 
            int partSize, long fileSize, IEnumerable<FileSlice> md5hashes, DateTime lastModTime, IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            // The server path is split into folder and leaf name: "docs/a.txt" gives "docs" and
            // "a.txt", and a bare "a.txt" gives an empty folder.
            var parent = Path.GetDirectoryName(apath);
            var fn = Path.GetFileName(apath);

            var fpuRes = await _apiClient.DriveItemsPartialFinishAsync(driveId, parent, new CommitFilePartsModel()
            {
                ClearTagCategories = clearTagCategories,
                DocumentTagIds = documentTags,
                FileName = fn,
                FileParts = md5hashes.Select(h => new FilePartModel()
                {
                    Number = h.Item1,
                    MD5Hash = h.Item2
                }),
                IsDelta = false,
                IsFileSignature = false,
                LastModified = lastModTime,
                PartSize = partSize,
            });

            return fpuRes.GetSoapResult<FinishPartialUploadSoapResult>(result =>
            {
                // Result holds the committed file's name. OperationId is Guid.Empty when the
                // server started no background operation.
                result.Result = fpuRes.Result.Name;
                result.OperationId = fpuRes.BackgroundOperationId ?? Guid.Empty;
            });
        }

        /// <summary>
        /// Uploads a whole file in one request. The stream is wrapped in a FileParameter under the
        /// leaf name, and the folder is sent separately as the path. The stream is not disposed
        /// here. The stored item comes back through GetESFileInfo.
        /// </summary>
        public async Task<GetFileInfoSoapResult> UploadFile(string driveName, string relPath, Stream fileStream, DateTime lastModTime,
            IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories, long fileSize)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var parent = Path.GetDirectoryName(apath);
            var fn = Path.GetFileName(apath);

            var fileParam = new FileParameter(fileStream, fn);
            var ufRes = await _apiClient.DriveItemsUploadAsync(driveId, parent, fileParam,
                lastModTime, documentTags, clearTagCategories, false, false, fileSize, null);

            return ufRes.GetSoapResult<GetFileInfoSoapResult>(result =>
            {
                var drive = _drivesProvider.GetDriveById(driveId);
                result.Result = GetESFileInfo(ufRes.Result, drive);
            });
        }

        /// <summary>
        /// Uploads one part of a chunked upload. The byte range rangeFrom to rangeTo, partSize and
        /// fileSize are passed through unchanged. The part number and MD5 the server reports come
        /// back as a FileSlice, ready to be collected for FinishPartialUpload.
        /// </summary>
        public async Task<SoapResult<FileSlice>> UploadFilePart(string driveName, string relPath, 
            Stream fileStream, int partSize, long rangeFrom, long rangeTo, long fileSize)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var parent = Path.GetDirectoryName(apath);
            var fn = Path.GetFileName(apath);

            var fileParam = new FileParameter(fileStream, fn);
            var ufRes = await _apiClient.DriveItemsPartialUploadPostAsync(driveId, parent,
                fileParam, partSize, fileSize, rangeFrom, rangeTo);

            // This GetSoapResult overload takes a callback that returns the value from the typed
            // response, instead of one that fills fields on the result.
            return ufRes.GetSoapResult<FileSlice, UploadFilePartResult>(result =>
            {
                var r = ufRes.Result;
                return new FileSlice(r.Number, r.MD5Hash);
            });
        }

        /// <summary>
        /// Reports the MD5 of each part already stored on the server for the path, as a string
        /// array in part order.
        /// </summary>
        public async Task<GetFileHashSoapResult> GetFileHash(string driveName, string relPath, int partSize, long fileSize, bool tempFile)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);

            var fpuRes = await _apiClient.DriveItemsPartialUploadGetAsync(driveId, apath);
            return fpuRes.GetSoapResult<GetFileHashSoapResult>(result =>
            {
                // The array length is the highest part number, not the number of parts. Stored
                // parts 1 and 3 give a count of 3. An empty or null list gives a count of 0 and an
                // empty array.
                var count = fpuRes.Result == null || fpuRes.Result.Count() == 0 ? 0 :
                    fpuRes.Result.Max(h => h.Number);

                var slices = new string[count];
                for(var i=0;i<count;i++)
                {
                    // Slot i holds part i+1 because parts are numbered from 1. A missing part
                    // leaves "", so parts 1 and 3 give ["h1", "", "h3"]. If two parts share a
                    // number, the first one found wins.
                    var s = fpuRes.Result.FirstOrDefault(h => h.Number == i+1)?.MD5Hash;
                    slices[i] = s ?? "";
                }

                result.Result = new FileHashExtended() { PartialHash = slices };
            });
        }

        /// <summary>
        /// Asks the server for the total size of the folder. The value comes from the response's
        /// Size property, not from Result.
        /// </summary>
        public async Task<FolderSizeSoapResult> GetFolderSize(string driveName, string relPath)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var fsRes = await _apiClient.DriveItemsSizeAsync(driveId, apath);
            return fsRes.GetSoapResult<FolderSizeSoapResult>(result =>
            {
                result.Result = fsRes.Size;
            });
        }

        /// <summary>
        /// copy shared items into the drive folder
        /// </summary>
        /// <param name="driveName"></param>
        /// <param name="relPath"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public async Task<YesNoSoapResult> CopyItemsFromShared(string driveName, string relPath,  IEnumerable<CopySharedFileInfo> items)
        {
            // Copies items from incoming shares into the folder. Each CopySharedFileInfo becomes
            // one entry holding its ShareID and its FileList as given.
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var cfi = new CopySharedInItemsModel()
            {
                Items = items.Select(cfiItem => new CopySharedInItemInfoModel()
                {
                    ShareId = cfiItem.ShareID,
                    Items = cfiItem.FileList
                }),
            };

            var cpRes = await _apiClient.DriveItemsCopyFromSharedInAsync(driveId, apath, cfi);
            return cpRes.GetSoapResult<YesNoSoapResult>(result =>
            {
                // Result is true whenever the callback runs; the response body is not inspected.
                result.Result = true;
            });
        }

        /// <summary>
        /// copy or move files files or folders in er under storage
        /// </summary>
        /// <param name="srcDriveName">source drive name</param>
        /// <param name="srcPath">source folder path</param>
        /// <param name="dstDriveName">destination drive name</param>
        /// <param name="dstPath">destination folder path</param>
        /// <param name="files">files in the source folder</param>
        /// <param name="isMove">if true it will move if false - copy</param>
        /// <returns></returns>
        public async Task<YesNoSoapResult> CopyMoveFiles(string srcDriveName, string srcPath,
            string dstDriveName, string dstPath, List<string> files, List<string> destNames, bool isMove)
        {
            // Source and destination are resolved separately, so copies can cross drives. The call
            // goes to the source drive id, with the destination id inside the model.
            var srcDriveId = _drivesProvider.GetDriveId(srcDriveName);
            var srcServerPath = ApiDrivesProvider.GetServerPath(srcPath);
            var dstDriveId = _drivesProvider.GetDriveId(dstDriveName);
            var dstServerPath = ApiDrivesProvider.GetServerPath(dstPath);

            IEnumerable<CopyMoveItemInfo> items = null;

            // Names are paired only when destNames holds exactly one name per file; otherwise
            // destNames is ignored. In that case each file keeps its name, joined to each folder
            // with "/", or used alone when a server path is empty.
            if(destNames==null || destNames.Count != files.Count)
            {
                // With no files listed, the source folder itself is copied or moved. The server
                // paths are used there, as in the per-file branch.
                items = files == null || files.Count <= 0 ?
                    new CopyMoveItemInfo[]
                    {
                        new CopyMoveItemInfo()
                        {
                            DestinationPath = dstServerPath,
                            SourcePath = srcServerPath,
                        }
                    } :
                    files.Select(f => new CopyMoveItemInfo()
                    {
                        DestinationPath = string.IsNullOrEmpty(dstServerPath) ? f : dstServerPath + "/" + f,
                        SourcePath = string.IsNullOrEmpty(srcServerPath) ? f : srcServerPath + "/" + f,
                    });
            }
            else if(destNames!=null)
            {
                // Rename pairing: files[i] in the source folder is copied or moved to destNames[i]
                // in the destination folder.
                items = new List<CopyMoveItemInfo>();
                for (var i = 0; i < files.Count; i++)
                {
                    // With source "a", files ["x"], destination "b" and destNames ["y"], the item
                    // goes from "a/x" to "b/y". Here the destination is tested with
                    // IsNullOrWhiteSpace, so a blank-but-not-empty destination also uses the bare
                    // name.
                    items = items.Append(new CopyMoveItemInfo()
                    {
                        DestinationPath = string.IsNullOrWhiteSpace(dstServerPath) ? destNames[i] : dstServerPath + "/" + destNames[i],
                        SourcePath = string.IsNullOrEmpty(srcServerPath) ? files[i] : srcServerPath + "/" + files[i],
                    });
                }
            }

            // isMove picks move or copy, and the request is always marked as user-confirmed.
            var cpRes = await _apiClient.DriveItemsCopymoveAsync(srcDriveId,
                new CopyMoveItemsModel()
                {
                    DestinationDriveId = dstDriveId,
                    IsMove = isMove,
                    IsUserConfirmed = true,
                    Items = items
                });

            return cpRes.GetSoapResult<YesNoSoapResult>(result =>
            {
                // Result is true whenever the callback runs; no per-item outcome is read.
                result.Result = true;
            });
        }

        /// <summary>
        /// Creates a new document at relPath from documentKey, applying the tag ids and clearing
        /// the given tag categories. The created item is converted through GetESFileInfo.
        /// </summary>
        public async Task<GetFileInfoSoapResult> CreateDocument(string driveName, string relPath, string documentKey, int[] docTagsId, int[] cleareCategoriesId)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var serverPath = ApiDrivesProvider.GetServerPath(relPath);
            var cdRes = await _apiClient.DriveItemsDocumentsAsync(driveId, serverPath, new CreateNewDocumentModel()
            {
                ClearTagCategories = cleareCategoriesId,
                DocumentTagIds = docTagsId,
                DocumentKey = documentKey
            });
            
            return cdRes.GetSoapResult<GetFileInfoSoapResult>(result =>
            {
                var drive = _drivesProvider.GetDriveById(driveId);
                result.Result = GetESFileInfo(cdRes.Result, drive);
                // EventId is copied onto the returned item only when the server sends one;
                // otherwise it keeps whatever value ESFileInfo starts with.
                if (cdRes.EventId.HasValue)
                {
                    result.Result.EventId = cdRes.EventId.Value;
                }
            });
        } 
        
        /// <summary>
        /// Creates a folder named folderName inside relPath. The new folder is returned like
        /// CreateDocument's item, with its EventId set only when one is present.
        /// </summary>
        public async Task<GetFileInfoSoapResult> CreateFolder(string driveName, string relPath, string folderName)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var serverPath = ApiDrivesProvider.GetServerPath(relPath);
            var cfRes = await _apiClient.DriveItemsFolderAsync(driveId, serverPath, new CreateFolderModel() { Name = folderName });

            return cfRes.GetSoapResult<GetFileInfoSoapResult>(result =>
            {
                var drive = _drivesProvider.GetDriveById(driveName);
                result.Result = GetESFileInfo(cfRes.Result, drive);
                if (cfRes.EventId.HasValue)
                {
                    result.Result.EventId = cfRes.EventId.Value;
                }
            });
        }

       

        /// <summary>
        /// Fetches the sharing policy for several items at once. The request path is empty, so each
        /// file is converted to a full server path on its own; validateIsShareEnabled defaults to
        /// true.
        /// </summary>
        public async Task<SoapResult<GetDocumentsPolicyResult>> GetFilesPolicy(string driveName, IList<string> files, bool validateIsShareEnabled = true)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var rvRes = await _apiClient.DriveItemsPolicyAsync(driveId, "", new GetItemsSharePolicyModel()
            {
                Items = files.Select(f => ApiDrivesProvider.GetServerPath(f)),
                ValidateIsShareEnabled = validateIsShareEnabled,
            });

            return rvRes.GetSoapResult<GetDocumentsPolicyResult, GetItemsSharePolicyResult>(result =>
            {
                // Notifications is Hide only when NotificationsEnabled is false. Otherwise
                // NotificationsDefault _0 maps to Default_Off, _1 to Default_On, and anything else
                // to Default_Custom. EnableSMS is always true. Each OTP format string becomes a
                // RegEx with empty PolicySettings, and OTPFormats is null when the server sends
                // none.
                return new GetDocumentsPolicyResult()
                {
                    Result = new DrivePolicy()
                    {
                        OTPFormats = result.OtpFormats?.Select<string, OtpFormat>(f => new OtpFormat
                        {
                            RegEx = f,
                            PolicySettings = new string[0],
                        }).ToArray(),

                        EnableSMS = true,
                        OTPRequired = result.Result.OtpRequired,
                        InternalSharing = result.Result.Internal,
                        ExternalSharing = result.Result.External,
                        ExpireRequired = result.Result.ExpireRequired,
                        Notifications =
                           result.Result.NotificationsEnabled == false ? PolicyNotificationState.Hide :
                           result.Result.NotificationsDefault == UserDriveSharePolicyModelNotificationsDefault._0 ? PolicyNotificationState.Default_Off :
                           result.Result.NotificationsDefault == UserDriveSharePolicyModelNotificationsDefault._1 ? PolicyNotificationState.Default_On : PolicyNotificationState.Default_Custom,
                        DefaultShareDuration = result.Result.DefaultDuration,
                        ExternalShareDownloadAttempts = result.Result.DownloadAttempts,
                    }
                };
            });
        }

        /// <summary>
        /// Get Preview file url path.
        /// </summary>
        /// <param name="driveName"></param>
        /// <param name="relPath"></param>
        /// <returns></returns>
        public async Task<StringSoapResult> GetPreviewUrl(string driveName, string relPath)
        {
            // Asks the server for a preview of the item and returns its PreviewUrl as the string
            // result.
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            var puRes = await _apiClient.DriveItemsViewAsync(driveId, apath);

            return puRes.GetSoapResult<StringSoapResult>(result =>
            {
                result.Result = puRes.PreviewUrl;
            });
        }

        /// <summary>
        /// zips the files and store in specified location. Returns operationID that should be waited for desired 
        /// </summary>
        /// <param name="driveName">drive name</param>
        /// <param name="relPath">folder name</param>
        /// <param name="files">list of files/subfolders</param>
        /// <param name="zipName">the name of the zip file</param>
        /// <returns></returns>
        public async Task<GuidSoapResult> ZipFiles(string driveName, string relPath, IEnumerable<string> files, string zipName)
        {
            var driveId = _drivesProvider.GetDriveId(driveName);
            var apath = ApiDrivesProvider.GetServerPath(relPath);
            // The file names are sent as given, without GetServerPath, so they are taken relative
            // to the folder apath.
            var zipReq = new ZipItemsModel()
            {
                Items = files,
                ZipName = zipName,
            };

            var zfRes = await _apiClient.DriveItemsDownloadPostAsync(driveId, apath, zipReq);
            return zfRes.GetSoapResult<GuidSoapResult>(result =>
            {
                // The zip runs as a background operation; a response without its id is turned into
                // an OpenApiException carrying the response.
                if(zfRes.BackgroundOperationId.HasValue == false)
                {
                    throw new OpenApiException("No OperationId received!", zfRes);
                }

                result.Result = zfRes.BackgroundOperationId.Value;
            });
        }

        private ESFileInfo GetESFileInfo(DorviVio.Desktop.ApiClient.OpenApi.Client.DriveItemModel fi, StorageInfo drive)
        {
            return new ESFileInfo()
            {
                CheckedOutLock = fi.CheckOut?.IsLocked ?? false,
                CheckOutBy = fi.CheckOut?.CheckedOutBy,
                FavoriteId = fi.FavoriteId,
                FileName = fi.Name,

                FRFolderStatus = fi.FileRequestFolderStatus == DriveItemModelFileRequestFolderStatus._0
                    ? UploadRequestStatus.Active
                    : fi.FileRequestFolderStatus == DriveItemModelFileRequestFolderStatus._1
                        ? UploadRequestStatus.Purging
                        : (UploadRequestStatus?)null,

                IsEditOnlineSupported = fi.IsEditOnlineSupported,
                IsFolder = fi.IsDirectory,
                IsShared = fi.IsShared,
                IsSharedAsDrive = fi.IsManaged,
                RelativePath = fi.Url,

                ServerCreationTime = fi.Created.ToUnixTimeSeconds(),
                ServerPath = drive.DriveId.ToString() + "://" + fi.Url,
                ServerSize = fi.Size,
                ServerTime = fi.Modified.ToUnixTimeSeconds(),

                Tags = fi.Tags?.Select(t => new DocumentTag()
                    {
                        CategoryId = t.CategoryId,
                        Id = t.Id,
                        Name = t.Name,
                    }).ToList(),
                TrackChangesReferenceId = fi.MonitorReferenceId,
                ViewSupportStatus =
                    fi.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0 ? ViewSupportStatus.Full :
                    fi.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._1 ? ViewSupportStatus.Limited : ViewSupportStatus.None,
                WorkflowPermissionReferenceId = fi.WorkflowPermissionApprovalId,
                WorkflowReferenceId = fi.WorkflowShareApprovalId,
            };
        }
    }
}
