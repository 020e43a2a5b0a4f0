/*
 * Uploads one local file to a path in server storage and then records the result in the local
 * downloads database and cache folder. Process builds a FileUploadInfo from the item's storage
 * item and its parent and passes it to UploadFile. UploadFile compares the file with the server
 * copy, may ask the user about overwriting, splits large files into parts, and sends the data
 * either as hand-built HTTP POSTs (the IsV12 branch) or through the drive files API. When the
 * server hands back an operation id, the base class polls that operation before DoAfterUpload
 * checks the server size, adds sync-option and ESFiles rows for missing folders, copies the file
 * into the cache under RootPath when needed, and saves. One MD5 instance is passed by ref into
 * every hash computation and its Hash becomes the stored MD5.
 */
using DorviVio.Desktop.Core.IO;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsMobile;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using Microsoft.Extensions.Logging;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Utils;
using DorviVio.Windows.FileActivity.Tasks.Models;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;
using Constants = DorviVio.Windows.Common.Constants;

namespace DorviVio.Windows.FileActivity.Tasks
{
    /// <summary>
    /// An upload activity task. Virtual members (GetUploadInfo, DoProcessOperation,
    /// CheckForPartialUpload, DoPartialUpload, GetUrlParams, GetOperationFromResponse,
    /// GetServerFileInfo, GetLocalSize) let subclasses change how the target is resolved, how parts
    /// are chosen and how operation ids are read.
    /// </summary>
    public class UploadStorageFileTask : FileActivityTask
    {
        private static readonly ILogger<UploadStorageFileTask> Logger = GalsaRio.Log.Logger.GetLogger<UploadStorageFileTask>();

        private readonly IApplication application;
        private readonly IDbContextHelper dbContextHelper;
        private readonly CommonService commonService;

        private readonly StorageSoapHandler _storageSoapHandler;
        private readonly SoapManager _soapManager;
        private readonly IDriveFilesApi _driveFilesApi;
        /// <summary>
        /// Used only to open the temporary-files window when the server reports that there is no
        /// free space.
        /// </summary>
        private IMessenger messenger;
        /// <summary>
        /// Fetched from the helper on every access, so DoAfterUpload reads it once into a local
        /// variable and works with that single context up to SaveChanges.
        /// </summary>
        private DownloadsDbContext DownloadsDb
        {
            get { return dbContextHelper.DownloadsDb(); }
        }

        /// <summary>
        /// Cache root folder. DoAfterUpload compares local paths to it and strips it from them to
        /// build relative names.
        /// </summary>
        private String RootPath
        {
            get { return commonService.RootPath; }
        }

        /// <summary>
        /// Reserve in bytes that must remain free on the cache drive after the file is copied
        /// there.
        /// </summary>
        private UInt64 MinFreeSpace
        {
            get { return commonService.MinFreeSpace; }
        }

        public UploadStorageFileTask(
            FileActivityItem item,
            IApplication application,
            IDbContextHelper dbContextHelper,
            CommonService commonService,
            StorageSoapHandler storageSoapHandler,
            SoapManager soapManager,
            IDriveFilesApi driveFilesApi,
            IMessenger messenger)
            : base(item)
        {
            this.application = application;
            this.dbContextHelper = dbContextHelper;
            this.commonService = commonService;

            _storageSoapHandler = storageSoapHandler;
            _soapManager = soapManager;
            _driveFilesApi = driveFilesApi;
            this.messenger = messenger;
            // The base class reports this status while Process runs.
            this.statusProcessing = FileActivityStatus.Uploading;
        }

        /// <summary>
        /// Public synchronous entry point. The whole upload, any operation polling and the database
        /// update all run on the calling thread.
        /// </summary>
        public void ProcessUpload()
        {
            Process();
        }

        /// <summary>
        /// Resolves the server path of the item and of its parent folder. The storageInfo out
        /// variable is reused: StorageProperties are taken from the item's storage, but the
        /// StorageInfo returned is whatever the parent lookup wrote last.
        /// </summary>
        protected virtual FileUploadInfo GetUploadInfo()
        {
            Item.StorageItem.GetStorageItemPath(out var serverPath, out var permsUrl, out var storageInfo);
            // Properties attached to the storage win. Otherwise the configured list is searched
            // for the first entry of the same storage type, and the result can be null, which
            // CheckForPartialUpload treats as "upload whole".
            var storageProp = storageInfo.StorageProperties ?? SettingsBase<Configuration>.Instance.StorageProperties.Find(sp => sp.StorageType == storageInfo?.Type);

            var uploadPath = StorageSoapHandler.GetStoragePath(serverPath, storageInfo);
            var localPath = Item.LocalPath;

            // Overwrites permsUrl and storageInfo from the first lookup with the parent's values.
            Item.StorageItem.Parent.GetStorageItemPath(out var parentFileUrl, out permsUrl, out storageInfo);

            var parentPath = StorageSoapHandler.GetStoragePath(parentFileUrl, storageInfo);

            return new FileUploadInfo
            {
                ServerPath = uploadPath,
                ParentServerPath = parentPath,
                LocalPath = localPath,
                StorageInfo = storageInfo,
                StorageProperties = storageProp
            };
        }

        /// <summary>
        /// Drives the full upload. It uploads, optionally waits for a server-side operation, and
        /// then verifies and records the result. Exceptions keep their type, so the base task sees
        /// the failure.
        /// </summary>
        protected override void Process()
        {
            try
            {
                var uploadInfo = GetUploadInfo();
                var res = UploadFile(uploadInfo);
                // An id is present only when the partial-upload finish call or
                // GetOperationFromResponse returned one. This class's own GetOperationFromResponse
                // always returns Guid.Empty.
                if (res.OperationId != Guid.Empty)
                {
                    try
                    {
                        var opRes = DoProcessOperation(res.OperationId);
                        if (opRes.IsFinished)
                        {
                            res.OperationId = opRes.OperationId;
                            // A numeric operation result is taken as the real server size. For
                            // example, "1048576" makes DoAfterUpload compare the server size with
                            // 1048576 instead of with the local length.
                            if (Int64.TryParse(opRes.Result, out var opResult))
                            {
                                res.RealServerSize = opResult;
                            }
                        }
                    }
                    catch (FileActivityException e)
                    {
                        // A failed operation that carries result text is rethrown with that text
                        // as its message. Any other FileActivityException propagates unchanged.
                        if (e.Status == FileActivityStatus.Failed && !String.IsNullOrEmpty(e.Result))
                        {
                            throw new FileActivityException(e.Result);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    // Progress is forced to 100 after a successful operation only if the task was
                    // not cancelled meanwhile.
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        Item.ProgressPercent = 100;
                    }
                }

                // Runs only if UploadFile and the operation step did not throw. The hasher and the
                // optional real size come from the upload result.
                DoAfterUpload(uploadInfo, res.md5hasher, res.RealServerSize);
            }
            catch (SameFileContentException se)
            {
                // The same-content case fails the task unless the parameters explicitly ask to
                // ignore it. When it is ignored, the message becomes a warning, DoAfterUpload is
                // skipped and the task ends normally.
                if ((Item.Parameters as UploadFileParameters)?.IsIgnoreSameFileContentError != true)
                {
                    Item.ProgressPercent = 100;
                    throw;
                }
                else
                {
                    Item.WarningMessage = se.Message;
                }
            }
            catch (FileUploadException fe)
            {
                // When the server reports no free space, any partially uploaded files on the root
                // storage are offered to the user in a window. The error is still rethrown
                // afterwards.
                if (fe.ErrorCase == UploadFileResultErrorCase.NoFreeSpace)
                {
                    var sInfo = Item.StorageItem.Root.StorageInfo;
                    var st = sInfo.Name;
                    var pf = StorageSoapHandler.Instance.GetPartialUploadList(st);
                    if (pf != null && pf.Count > 0)
                    {
                        messenger.Send(new ShowTempFilesWindowMessage(pf, st));
                    }
                }
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Hook around the base class's ProcessOperation so that subclasses can replace how an
        /// operation id is awaited.
        /// </summary>
        protected virtual ProcessOperationResult DoProcessOperation(Guid operationId)
        {
            return ProcessOperation(operationId);
        }

        /// <summary>
        /// Maps the interim operation result text to a status: "0" shows Scanning and "1" shows
        /// Finishing. Any other value is left to the base mapping.
        /// </summary>
        protected override FileActivityStatus GetOperationProcessingStatus(OperationStatus operationStatus)
        {
            if ("0".Equals(operationStatus.Result))
            {
                return FileActivityStatus.Scanning;
            }
            else if ("1".Equals(operationStatus.Result))
            {
                return FileActivityStatus.Finishing;
            }
            return base.GetOperationProcessingStatus(operationStatus);
        }

        /// <summary>
        /// Performs the transfer and returns the operation id and real server size, if any. It
        /// throws SameFileContentException when the server already has identical content. It
        /// returns an empty result, after deleting the local file and cancelling, when the user
        /// declines both overwrite and copy.
        /// </summary>
        public UploadResult UploadFile(FileUploadInfo uploadInfo)
        {
            var uploadResult = new UploadResult();
            var fileUrl = uploadInfo.ServerPath;
            var parentUrl = uploadInfo.ParentServerPath;
            var filePath = uploadInfo.LocalPath;
            var ssInfo = uploadInfo.StorageInfo;
            var storageProp = uploadInfo.StorageProperties;
            Logger.LogInformation("fileUrl - {fileUrl}, filePath - {filePath}", fileUrl, filePath);

            Item.ProgressPercent = 0;

            var uploadFileParams = Item.Parameters as UploadFileParameters;

            string checkSum = null;
            string serverMD5 = null;
            // Throws FileUploadException if the local file cannot be read, before anything is
            // sent.
            var inLength = GetLocalSize(filePath);
            var storageName = ssInfo.Name;
            // A missing server file comes back with ServerSize -1, and a null result counts as
            // size 0. Either way only an exact size match leads to the hash comparison below.
            var serverFileInfo = GetServerFileInfo(fileUrl, storageName);
            var fileServerSize = serverFileInfo?.ServerSize ?? 0;

            // если найден файл на сервере, размеры равны, то проверить хэши файлов
            if (inLength == fileServerSize)
            {
                var hashesAreEqual = false;
                // Hashing runs only when sizes match. When the helper reports equal content, the
                // upload stops with SameFileContentException, which Process handles.
                if (DorviVio.Windows.FileActivity.Utils.HashUtil.CompareFilesByHashes(fileUrl, storageName, filePath, inLength, ref hashesAreEqual, out checkSum, out serverMD5))
                {
                    Logger.LogInformation(" +++++ File size not change and file hashes of local file equals to hash server file, skip uploading...");
                    throw new SameFileContentException("Same file content on the same server.");
                }
            }

            // Asks only when the server file exists (size not -1) and the parameters explicitly
            // require confirmation. Without UploadFileParameters the existing file is overwritten
            // silently.
            if (serverFileInfo != null && serverFileInfo.ServerSize != -1 && uploadFileParams?.IsOverwriteConfirmationRequired == true)
            {
                bool isOverwrite = false;
                // isOverwrite is captured by the lambda and read as soon as DispatchToView
                // returns.
                application.DispatchToView(true, view =>
                {
                    var message = String.Format("A file with the same name already exists, do you want to overwrite it - {0} ?",
                        Item.StorageItem.RelativePath);
                    isOverwrite = view.ShowMessageBox(message, MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)
                            == MessageBoxResult.Yes;
                });
                if (!isOverwrite)
                {
                    bool isCopy = false;
                    // Looks up a free "name - Copy" name in the server folder before asking, so
                    // the question can show the exact name that will be used.
                    var copyName = FindFileCopyName(Item.StorageItem);
                    application.DispatchToView(true, view =>
                    {
                        var message = String.Format("Do you want to save this file as '{0}'? If you click No, this file will be permanently deleted.",
                        copyName);
                        isCopy = view.ShowMessageBox(message, MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)
                            == MessageBoxResult.Yes;
                    });
                    if (isCopy)
                    {
                        var oldTitle = Item.StorageItem.Title;
                        Item.StorageItem.Title = copyName;
                        // String.Replace swaps every occurrence of the old title in the URL. For
                        // example, ".../docs/a.txt" with title "a.txt" and copy name "a -
                        // Copy.txt" becomes ".../docs/a - Copy.txt".
                        fileUrl = fileUrl.Replace(oldTitle, copyName);
                        // Updates the info object too, so DoAfterUpload records the copy's URL.
                        uploadInfo.ServerPath = fileUrl;
                    }
                    else
                    {
                        // Declining both questions removes the local file and cancels the task.
                        // The empty result has no operation id.
                        DeleteFile();
                        Cancel();
                        return uploadResult;
                    }
                }
            }

            // isZip needs more than 1024 bytes and the extension, including its dot as
            // Path.GetExtension returns it, listed in ZipExtensions. It only affects the IsV12
            // upload path.
            var config = SettingsBase<Configuration>.Instance;

            //zip only if size > 1kb, strongly not 1024
            bool isZip = inLength > 1024 &&
                         (config.ZipExtensions?.Contains(Path.GetExtension(filePath)) ?? false);

            // Read once and sent as the file's LMT for whole-file uploads and the partial finish
            // call.
            var lastModTimeUtc = File.GetLastWriteTimeUtc(filePath);

            // Disposed at the end of this using block, after all parts are sent and the result is
            // built.
            using (var instream = OpenFileForRead(filePath))
            {
                long insLength = instream.Length;

                // Fills IsPartialUpload, PartsCount and PartSize on uploadInfo from the open
                // stream's length.
                CheckForPartialUpload(storageProp, insLength, uploadInfo);

                // The same instance is passed by ref into every ComputeFileHash call.
                // DoAfterUpload later reads its Hash.
                var md5hasher = MD5.Create();

                if (uploadInfo.IsPartialUpload)
                {
                    var parts = uploadInfo.PartsCount;
                    var partSize = uploadInfo.PartSize;
                    Logger.LogInformation("Partial upload: partSize - {partSize}, url - {fileUrl}", partSize, fileUrl);

                    // Hashes are used only in the IsV12 branch, where a part whose server hash
                    // matches the local one is skipped. In the other branch they are fetched but
                    // not used.
                    string[] hashes = GetFileHashesFromServer(fileUrl, instream.Length, parts, partSize, storageName); // каждый раз запрашиваем хэши с сервера, они могут меняться в процессе заливки

                    long progress = -1;
                    DateTime dtLast = DateTime.MinValue;

                    var hashList = new List<Tuple<int, string>>();

                    for (int p = 0; p < parts; p++)
                    {
                        // Part ranges follow p * partSize. With 25,000,000 bytes and a part size
                        // of 10,000,000 there are 3 parts: 0–10,000,000, 10,000,000–20,000,000,
                        // and 20,000,000 to -1. The -1 marks "to end of file" and is replaced by
                        // the length under IsV13.
                        var pBegin = p == 0 ? 0 : p * partSize;
                        var pEnd = (p == parts - 1) ? -1 : (pBegin + partSize);
                        if (pEnd == -1 && _soapManager.IsV13)
                        {
                            pEnd = insLength;
                        }
                        // A missing or short hash array gives an empty server hash, so that part
                        // is always sent.
                        var srvHash = hashes != null && p < hashes.Length ? hashes[p] : String.Empty;

                        var clientHash = GalsaRio.Common.Utils.HashUtil.ComputeFileHash(instream, pBegin, pEnd, ref md5hasher);

                        if (_soapManager.IsV12)
                        {
                            // Each V12 part is posted as its own range request with up to three
                            // attempts. The client hash is kept with a 1-based part number for the
                            // finish call.
                            UploadPartWithAttemps(instream, pBegin, pEnd, clientHash, fileUrl, isZip, filePath, srvHash, storageName, DateTime.MinValue);
                            hashList.Add(new Tuple<int, string>(p + 1, clientHash));
                        }
                        else
                        {
                            // ProgressStream exposes only the part's slice of the file to the API
                            // upload.
                            var stream = new ProgressStream(instream, pBegin, pEnd - pBegin);
                            stream.ProgressChanged += pos =>
                            {
                                // Converts the position within the part into overall file
                                // progress. For a part starting at 10,000,000 with length
                                // 10,000,000 in a 25,000,000-byte file, pos 0.5 gives 100 *
                                // (5,000,000 + 10,000,000) / 25,000,000 = 60.
                                long pro = (long)(100 * (pos * (pEnd - pBegin) + pBegin) / insLength);
                                // Progress is published only when the percentage rises or more
                                // than 2 seconds have passed, which limits UI updates.
                                if ((pro > progress || DateTime.UtcNow.Subtract(dtLast).TotalSeconds > 2))
                                {
                                    Item.ProgressPercent = (int)pro;
                                    progress = pro;
                                    dtLast = DateTime.UtcNow;
                                }
                            };

                            // Blocks on the async API call. The returned tuple is collected for
                            // the finish request.
                            var hash = _driveFilesApi.UploadFilePart(storageName, fileUrl, stream, Convert.ToInt32(partSize), pBegin, pEnd, insLength).Result;

                            hashList.Add(hash.Result); 
                        }
                    }

                    // Tells the server to assemble the file from the collected part hashes. A
                    // non-empty operation id from it sends Process into operation polling.
                    var finishRes = DoPartialUpload(fileUrl, partSize, insLength, hashList, lastModTimeUtc, storageName, uploadFileParams);

                    if (finishRes != null && finishRes.OperationId != Guid.Empty)
                    {
                        uploadResult.OperationId = finishRes.OperationId;
                    }
                }
                else
                {
                    // Whole-file upload: one hash over all bytes, which also completes the MD5
                    // used later.
                    var clientHash = GalsaRio.Common.Utils.HashUtil.ComputeFileHash(instream, 0, insLength, ref md5hasher);
                    if (_soapManager.IsV12)
                    {
                        // The server hash is empty, so nothing is skipped. The result of this call
                        // becomes the method's result, including any RealServerSize parsed from
                        // the response.
                        uploadResult = UploadPartWithAttemps(instream, 0, insLength, clientHash, fileUrl, isZip, filePath, String.Empty, storageName,
                        lastModTimeUtc);
                    }
                    else
                    {
                        long progress = -1;
                        DateTime dtLast = DateTime.MinValue;

                        var stream = new ProgressStream(instream, 0, insLength);
                        stream.ProgressChanged += pos =>
                        {
                            // pos is treated as a fraction of the whole file, so 0.42 shows as 42
                            // percent.
                            var pro = (Int64)(100 * pos);
                            if ((pro > progress || DateTime.UtcNow.Subtract(dtLast).TotalSeconds > 2))
                            {
                                Item.ProgressPercent = (int)pro;
                                progress = pro;
                                dtLast = DateTime.UtcNow;
                            }
                        };

                        // The API result is discarded. Sizes are checked afterwards in
                        // DoAfterUpload.
                        _ = _driveFilesApi.UploadFile(storageName, fileUrl, stream, lastModTimeUtc, uploadFileParams?.DocTagsId, uploadFileParams?.ClearCategoriesId, insLength).Result;
                    }
                }

                if (uploadResult != null)
                {
                    // Attaches the hasher so that Process can pass it to DoAfterUpload.
                    uploadResult.md5hasher = md5hasher;
                }

                return uploadResult;
            }
        }

        /// <summary>
        /// Verifies the upload against the server and records it locally. Sync options are always
        /// ensured for the file URL. Only for synced files are parent folder rows added, the file
        /// copied into the cache and its ESFiles row updated. SaveChanges runs at the end in every
        /// case that does not throw.
        /// </summary>
        private void DoAfterUpload(FileUploadInfo uploadInfo, MD5 md5hasher, long? realServerSize)
        {
            var ssInfo = uploadInfo.StorageInfo;
            var fileUrl = uploadInfo.ServerPath;
            var parentUrl = uploadInfo.ParentServerPath;
            var filePath = uploadInfo.LocalPath;
            var storageName = ssInfo.Name;
            // The local size and the server info are read again, because the server state may have
            // changed since the upload started.
            var inLength = GetLocalSize(filePath);
            var serverFileInfo = GetServerFileInfo(fileUrl, storageName);
            var fileServerSize = serverFileInfo?.ServerSize ?? 0;
            // -1 is the marker GetServerFileInfo uses when the server reports the file as missing,
            // so a completed upload with no file is treated as an error.
            if (fileServerSize == -1)
            {
                Logger.LogError("!!!!! UPLOAD WAS SUCCESSFULL, but file not found on server !!!!");
                throw new FileUploadException("Upload successful, but file not found in server.");
            }
            // The real size from the operation or response wins over the local length. For a
            // 2,048-byte local file and a reported real size of 1,900, a server size of 1,900
            // passes.
            if (realServerSize.HasValue)
            {
                if (fileServerSize != realServerSize.Value)
                {
                    Logger.LogError("!!!!! UPLOAD WAS SUCCESSFULL, but file on server has different size from local !!!!");
                    throw new FileUploadException("Upload successful, but file on server has different size.");
                }
            }
            else if (fileServerSize != inLength)
            {
                Logger.LogError("!!!!! UPLOAD WAS SUCCESSFULL, but file on server has different size from local !!!!");
                throw new FileUploadException("Upload successful, but file on server has different size.");
            }

            var db = DownloadsDb;

            // sync options
            var syncOptions = db.FindOneSyncOptionsIsSyncedByUrl(fileUrl, false);
            // With no stored entry, one is created for the file and keeps the IsSynced value the
            // lookup returned.
            if (!syncOptions.IsMatched)
            {
                syncOptions = new SyncOptions
                {
                    FileUrl = fileUrl,
                    IsFolder = false,
                    IsSynced = syncOptions.IsSynced
                };
                db.AddSyncOptions(syncOptions);
            }
            // Everything inside this block depends on the file being synced.
            if (syncOptions.IsSynced)
            {
                var rootPath = RootPath;

                // ищем все родители сверху, если не найден, то нужно добавить

                var url = parentUrl;

                // Locking on this task instance serializes the find-then-add sequence for threads
                // that share the instance.
                lock (this)
                {
                    // IsSynced is taken once from the immediate parent and given to every folder
                    // entry created in the loop.
                    var isSynced = db.FindOneSyncOptionsIsSyncedByUrl(parentUrl, false).IsSynced;
                    var parent = db.FindOneSyncOptionsByUrl(parentUrl);

                    // Walks up from the parent URL and adds a folder entry for each level without
                    // one, stopping at an existing entry or at the storage root URL. For root "r"
                    // and parent "r/a/b" with separator "/", it adds "r/a/b" and then "r/a".
                    while (parent == null && url.Length > ssInfo.Url.Length)
                    {
                        var newParent = new SyncOptions
                        {
                            FileUrl = url,
                            IsFolder = true,
                            IsSynced = isSynced
                        };
                        db.AddSyncOptions(newParent);

                        url = url.Substring(0, url.LastIndexOf(ssInfo.PathSeparator));
                        parent = db.FindOneSyncOptionsByUrl(url);
                    }
                }

                // md5 hash:
                var md5hash = Convert.ToBase64String(md5hasher.Hash);

                // By default the cache path is the local path itself. It is rebuilt only when that
                // path lies outside RootPath.
                var destFile = filePath;
                var isNewFileName = false;
                // The rebuilt path is RootPath, then the storage name, then the URL part after the
                // storage URL with its separators turned into backslashes. A file placed this way
                // is copied below.
                if (!filePath.StartsWith(rootPath))
                {
                    isNewFileName = true;
                    // путь к файлу в кэше отличается от пути на сервере
                    // пересобираем путь
                    var localUrl = fileUrl.Substring(ssInfo.Url.Length);
                    var fileUrlPath = ssInfo.PathSeparator != "\\" ? localUrl.Replace(ssInfo.PathSeparator, "\\") : localUrl;

                    destFile = Path.Combine(rootPath, ssInfo.Name, fileUrlPath);
                }

                // Resets url to the parent URL, as it was before the sync-option walk moved it.
                url = parentUrl;
                var directory = Path.GetDirectoryName(destFile);
                if (directory != null)
                {
                    // The folder name relative to RootPath is the key for ESFiles folder rows.
                    var folderRelativeName = directory.Substring(rootPath.Length);

                    lock (this)
                    {
                        var folderObject = db.FindOneFileByName(folderRelativeName);
                        var parentPath = parentUrl;

                        // Adds ESFiles folder rows from the deepest missing folder upward. Each
                        // level's FileURL is the server parent path shortened by one separator at
                        // a time, kept in step with the local name, until an existing row is found
                        // or the name is empty.
                        while (folderObject == null && folderRelativeName.Length > 0)
                        {
                            folderObject = new ESFiles()
                            {
                                Name = folderRelativeName,
                                FileName = Path.GetFileName(folderRelativeName),
                                FileURL = parentPath,
                                IsFolder = true,
                            };
                            db.AddFile(folderObject);

                            folderRelativeName = Path.GetDirectoryName(folderRelativeName);
                            folderObject = db.FindOneFileByName(folderRelativeName);
                            parentPath = parentPath.Substring(
                                0,
                                parentPath.LastIndexOf(ssInfo.PathSeparator));
                        }
                    }

                    // проверяем можно ли выполнить сохранение
                    // если нет места для сохранения выдаем ошибку
                    bool hasNoFreeSpace = false;
                    // Finds the nearest existing ancestor of the destination folder, not going
                    // above RootPath, so the free-space query has a real directory.
                    var disc = Path.GetDirectoryName(destFile);
                    while (!Directory.Exists(disc) && disc.Length > rootPath.Length)
                    {
                        disc = Path.GetDirectoryName(disc);
                    }

                    ulong freeSpace;
                    // If the free-space query fails, hasNoFreeSpace stays false and the copy is
                    // attempted anyway.
                    if (WinApiProvider.DriveFreeBytes(disc, out freeSpace))
                    {
                        // The file must fit with the reserve left over. For example, 100 MB + 500
                        // MB reserve > 550 MB free means no space.
                        hasNoFreeSpace = (ulong)inLength + MinFreeSpace > freeSpace;
                    }

                    // upload to local cache folder
                    if (!hasNoFreeSpace)
                    {
                        // The destination is marked as in progress for the whole folder creation
                        // and copy. The finally block always removes the mark.
                        FilesInProgressUtil.Instance.AddFileInProgressFullPath(destFile);
                        try
                        {
                            directory = Path.GetDirectoryName(destFile);
                            var dirToCreate = new List<string>();
                            // Collects the missing folders top-down by inserting at the front, so
                            // the parents are created before the children.
                            while (!Directory.Exists(directory) && directory.Length > rootPath.Length)
                            {
                                dirToCreate.Insert(0, directory);
                                directory = Path.GetDirectoryName(directory);
                            }

                            foreach (var itemPath in dirToCreate)
                            {
                                // Each created folder is also marked as in progress only while
                                // CreateDirectory runs.
                                FilesInProgressUtil.Instance.AddFileInProgressFullPath(itemPath);
                                try
                                {
                                    Directory.CreateDirectory(itemPath);
                                }
                                finally
                                {
                                    FilesInProgressUtil.Instance.RemoveFileInProgressFullPath(itemPath);
                                }
                            }

                            if (isNewFileName)
                            {
                                // A copy is needed only for a rebuilt destination. It overwrites
                                // any existing cache file.
                                File.Copy(filePath, destFile, true);
                            }
                        }
                        finally
                        {
                            FilesInProgressUtil.Instance.RemoveFileInProgressFullPath(destFile);
                        }
                    }

                    // files
                    var fileObject = db.FindOneFileByUrl(fileUrl);
                    // An existing row gets its local size and LMT reset to the sentinels -1 and
                    // DateTime.MinValue, so InsertInUpdate reads them from disk again.
                    var needAdd = fileObject == null;
                    if (fileObject != null)
                    {
                        fileObject.LocalSize = -1;
                        fileObject.LocalLMT = DateTime.MinValue;
                    }
                    // Fills or updates the row from the fresh server info, the cache path and the
                    // Base64 MD5.
                    InsertInUpdate(serverFileInfo, destFile, md5hash, ref fileObject);
                    if (needAdd)
                    {
                        // A new row is added by wrapping the filled ESFiles in a Files entity, and
                        // the tracked entity replaces the local reference.
                        fileObject = db.Files.Add(new Files(fileObject));
                    }
                    // The row is still saved when there is no space, but it is flagged with the
                    // no-space download error.
                    if (hasNoFreeSpace)
                    {
                        fileObject.Error = true;
                        fileObject.ErrorMessage = LocaleStrings.Instance.ErrorDownloadNoSpace;
                    }
                }
            }

            // One save commits all sync options, folder rows and the file row added or changed
            // above.
            db.SaveChanges();
        }

        /// <summary>
        /// Completes a partial upload with the 1-based part hashes and metadata. It blocks on the
        /// API call. Convert.ToInt32 throws OverflowException for a part size above Int32.MaxValue.
        /// </summary>
        protected virtual FinishPartialUploadSoapResult DoPartialUpload(
            String fileUrl,
            long partSize,
            long insLength,
            IEnumerable<Tuple<int, string>> md5hashes,
            DateTime lastModTimeUtc,
            string storageName,
            UploadFileParameters ufParams)
        {
            return _driveFilesApi.FinishPartialUpload(storageName, fileUrl, Convert.ToInt32(partSize), insLength, md5hashes, lastModTimeUtc,
                ufParams?.DocTagsId, ufParams?.ClearCategoriesId).Result;
        }

        /// <summary>
        /// Requests per-part hashes for the given part size. Returns null when the API result has
        /// none. Network errors keep their type so that callers can tell them apart. Any other
        /// error becomes a FileUploadException with the cause's message.
        /// </summary>
        private String[] GetFileHashesFromServer(String fileUrl, long fileSize, int partN, long partSize, string storageName)
        {
            try
            {
                return _driveFilesApi.GetFileHash(storageName, fileUrl, Convert.ToInt32(partSize), fileSize, true).Result.Result?.PartialHash;
            }
            catch (Exception e)
            {
                if (SoapHandler.IsNetworkError(e))
                {
                    throw;
                }
                Logger.LogError("Cannot get file hashes - {fileUrl}: {message}", fileUrl, e.Message);
                throw new FileUploadException("Cannot get file hashes: " + GetExceptionMessage(e));
            }
        }

        /// <summary>
        /// Decides whether and how to split the upload. It starts from a single whole-file part and
        /// narrows PartSize using the storage's default, minimum and maximum part sizes. It splits
        /// only if the resulting part size is smaller than the file.
        /// </summary>
        protected virtual void CheckForPartialUpload(StorageProperties storageProp, long fileSize, FileUploadInfo uploadInfo)
        {
            uploadInfo.IsPartialUpload = false;
            uploadInfo.PartsCount = 1;

            uploadInfo.PartSize = fileSize;
            if (storageProp == null)
            {
                return;
            }

            // Non-positive limits count as unset (0). The two limits are then swapped when min >
            // max. So min 5 MB with max 0 becomes min 0, max 5 MB.
            var minRangeSize = storageProp.MinPartSize > 0 ? storageProp.MinPartSize : 0;
            var maxRangeSize = storageProp.MaxPartSize > 0 ? storageProp.MaxPartSize : 0;
            if (minRangeSize > maxRangeSize)
            {
                var buff = minRangeSize;
                minRangeSize = maxRangeSize;
                maxRangeSize = buff;
            }

            long suggestPartSize = 0;
            // The default is suggested only if it is above the minimum and below the maximum, or
            // if there is no maximum.
            if (storageProp.DefaultPartSize > 0 && storageProp.DefaultPartSize > minRangeSize)
            {
                if (maxRangeSize == 0 || maxRangeSize > storageProp.DefaultPartSize)
                {
                    suggestPartSize = storageProp.DefaultPartSize;
                }
            }

            // Storages without partial support keep PartSize equal to the file size and are never
            // split.
            if (storageProp.IsSupportPartialUpload)
            {
                if (suggestPartSize > 0)
                {
                    // задана рекомендованная часть
                    uploadInfo.PartSize = suggestPartSize;
                }

                if (maxRangeSize > 0)
                {
                    // A file larger than the maximum uses the maximum as its part size, even over
                    // a suggested default.
                    if (fileSize > maxRangeSize)
                    {
                        uploadInfo.PartSize = maxRangeSize;
                    }
                }

                if (minRangeSize > 0)
                {
                    // A file below the minimum gets PartSize = minimum, which is at least the file
                    // size, so the file is not split.
                    if (fileSize < minRangeSize)
                    {
                        uploadInfo.PartSize = minRangeSize;
                    }
                }
            }

            uploadInfo.IsPartialUpload = uploadInfo.PartSize < fileSize;
            if (uploadInfo.IsPartialUpload)
            {
                // For example, 25,000,000 bytes with 10,000,000 per part gives Ceiling(2.5) = 3
                // parts.
                uploadInfo.PartsCount = Convert.ToInt32(Math.Ceiling(1.0f * fileSize / uploadInfo.PartSize));
            }
        }

        private FileStream OpenFileForRead(string filePath)
        {
            try
            {
                Logger.LogInformation("Opening file with exclusive read permission, allow others to read only from this file.");
                // FileShare.ReadWrite lets other processes keep reading and writing the file while
                // it is uploaded.
                return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                Logger.LogError(" {filePath}: {message} ", filePath, ex.Message);
                // Any open failure becomes a FileUploadException, with the original as its inner
                // exception.
                throw new FileUploadException("Can't open local file for read: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the server's file info. When the server reports error code -6, it returns a
        /// placeholder with ServerSize -1, which UploadFile and DoAfterUpload read as "not on
        /// server".
        /// </summary>
        public virtual ESFileInfo GetServerFileInfo(String fileUrl, string storageName)
        {
            ESFileInfo serverFileInfo = null;
            try
            {
                serverFileInfo = _driveFilesApi.GetFileInfo(storageName, fileUrl).Result.Result;
            }
            catch (Exception e1)
            {
                // Unwraps one level of exception wrapping, such as the AggregateException from
                // .Result, before the error code is checked.
                var e = (e1 is System.Reflection.TargetInvocationException || e1 is AggregateException) ? e1.InnerException : e1;
                if ((e as SoapHandlerException)?.ErrorCode == -6)
                {
                    serverFileInfo = new ESFileInfo() { ServerSize = -1 };
                }
                else
                {
                    if (SoapHandler.IsNetworkError(e))
                    {
                        // Rethrows the original exception as caught, which may still be the
                        // wrapper, not the unwrapped one.
                        throw;
                    }
                    Logger.LogError("Cannot GetFileInfo - {fileUrl}: {message}", fileUrl, e.Message);
                    throw new FileUploadException("Error getting file size from backend: " + GetExceptionMessage(e));
                }
            }

            return serverFileInfo;
        }

        /// <summary>
        /// Local length in bytes. A missing or unreadable file becomes a FileUploadException.
        /// </summary>
        protected virtual long GetLocalSize(String filePath)
        {
            try
            {
                var local = new FileInfo(filePath);
                return local.Length;
            }
            catch (Exception ex)
            {
                Logger.LogError("Cannot get file length - {filePath}: {message}", filePath, ex.Message);
                throw new FileUploadException("Cannot get file length: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Tries UploadPart several times for one range. Each attempt seeks back to pBegin, so it
        /// restarts the part. Exceptions that are not FileUploadException propagate immediately.
        /// </summary>
        private UploadResult UploadPartWithAttemps(FileStream fsLocal, long pBegin, long pEnd, string md5hash, String fileUrl, bool isZip,
            String filePath, string serverMD5, string storageName,
            DateTime lastModTimeUtc)
        {
            var uploadResult = new UploadResult();
            int retries;
            // A part is tried up to 3 times, but only after network errors. After 3 failures the
            // last error is rethrown.
            for (retries = 0; retries < 3; ++retries)
            {
                try
                {
                    return UploadPart(fsLocal, pBegin, pEnd, md5hash, fileUrl, isZip, filePath, serverMD5, storageName,
                        lastModTimeUtc);
                }
                catch (FileUploadException e)
                {
                    if (e.IsNetworkError && retries < 2)
                    {
                        Logger.LogWarning(e, "Attempt - {retries}", retries + 1);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return uploadResult;
        }

        /// <summary>
        /// Builds the query parameters for the upload handler. Only the path is URL-escaped. Tags
        /// and LMT are sent only for whole-file uploads, because partial uploads pass them in the
        /// finish call.
        /// </summary>
        protected virtual Dictionary<String, Object> GetUrlParams(string fileUrl, bool isPartialUpload, long pBegin, long pEnd, long fullSize, DateTime lastModTimeUtc)
        {
            var urlParams = new Dictionary<String, Object>();
            urlParams.Add("path", Uri.EscapeDataString(fileUrl));

            // A pEnd of -1 (or below pBegin) means "to the end". For fullSize 25,000,000 and
            // pBegin 20,000,000, length becomes 5,000,000.
            var length = pEnd - pBegin;
            if (length < 1)
            {
                length = fullSize - pBegin;
            }
            urlParams.Add("length", length);

            urlParams.Add("fullsize", fullSize);
            if (!isPartialUpload)
            {
                if (lastModTimeUtc > DateTime.MinValue)
                {
                    // LMT goes as a Unix timestamp and only when a real time was supplied. Part
                    // uploads pass DateTime.MinValue.
                    urlParams.Add("LMT", DateTimeUtil.DateTimeToUnixTimestamp(lastModTimeUtc));
                }

                var uploadFileParams = Item.Parameters as UploadFileParameters;
                if (uploadFileParams != null)
                {
                    var docTagsId = uploadFileParams.DocTagsId;
                    var clearCategoriesId = uploadFileParams.ClearCategoriesId;
                    if (docTagsId != null)
                    {
                        // Tag and category ids are joined with commas, for example 3,7,9.
                        urlParams.Add("DocumentTags", string.Join(",", docTagsId));
                    }

                    if (clearCategoriesId != null)
                    {
                        urlParams.Add("ClearTagCategories", string.Join(",", clearCategoriesId));
                    }
                }
            }

            return urlParams;
        }

        /// <summary>
        /// Posts one byte range, or the whole file, to the UploadStorageFile handler. It streams
        /// the bytes with cancellation checks and translates HTTP errors into FileUploadException.
        /// It returns the operation id from GetOperationFromResponse and the server size from the
        /// response body.
        /// </summary>
        private UploadResult UploadPart(FileStream fsLocal, long pBegin, long pEnd, string md5hash, String fileUrl, bool isZip, string filePath, string serverMD5, string storageName, DateTime lastModTimeUtc)
        {
            var uploadResult = new UploadResult();
            Logger.LogInformation("inStream - {inStream}, pBegin - {pBegin}, pEnd - {pEnd}, fileUrl - {fileUrl}, isZip - {isZip}, filePath - {filePath}, serverMD5 - {serverMD5}, storageName - {storageName}, lastModTimeUtc - {lastModTimeUtc}", fsLocal.Name, pBegin, pEnd, fileUrl, isZip, filePath, serverMD5, storageName, lastModTimeUtc);
            HttpWebResponse webResponse = null;
            HttpWebRequest webRequest = null;
            var useSso = false;
            Stream outstream = null;

            // A range that starts after 0 or ends before the file's end is partial. pEnd -1 also
            // counts as partial, since -1 is below the length.
            var isPartialUpload = (pBegin > 0 || pEnd < fsLocal.Length);

            var part = -1;
            try
            {
                // Part index for logging only: pBegin divided by the part length, rounded. A range
                // of 20,000,000–30,000,000 gives 2. Failures leave -1.
                part = (isPartialUpload && pEnd > pBegin) ? Convert.ToInt32(Math.Round((1.0d * pBegin) / (pEnd - pBegin))) : -1;
            }
            catch { }

            // Skips a part whose server hash equals the local one and moves progress to the end of
            // that part, or to 100 for an open-ended last part.
            if (isPartialUpload && !String.IsNullOrEmpty(serverMD5) && md5hash == serverMD5)
            {
                Logger.LogInformation("Hashes are equal, skip... Part - {part}, Local ({md5hash}) = Remote ({serverMD5})", part, md5hash, serverMD5);
                Item.ProgressPercent = pEnd == -1 ? 100 : (int)(100 * pEnd / fsLocal.Length);
                return uploadResult;
            }

            Logger.LogInformation("Upload: Part - {part}, Begin - {pBegin}, End - {pEnd}, ServerHash - {serverMD5}", part, pBegin, pEnd, serverMD5);

            var dtStarted = DateTime.Now;
            try
            {
                var userSettings = SettingsBase<Configuration>.Instance.UserSettings;

                var commonSettings = CommonSettings.Instance;

                // SSO mode applies only to IsV12 with the handler's SSO flag. It later makes the
                // request send default Windows credentials.
                useSso = _soapManager.IsV12 && _storageSoapHandler.IsUseSSO;

                // URL
                var shareSoapUrl = ShareSoapHandler.Instance.SoapUrl;
                // Guarantees a trailing slash so that the handler name can be appended directly.
                if (!shareSoapUrl.EndsWith("/"))
                {
                    shareSoapUrl += "/";
                }

                // check token first

                var accessToken =
                    _soapManager.IsV12 ? _storageSoapHandler.GetTokenForStorage(storageName) : _soapManager.AccessToken;
                // SSO auth data exists only for IsV12. When it is present, it authenticates the
                // request instead of a token in the query.
                var sso = _soapManager.IsV12 ? _storageSoapHandler.GetAuthData(storageName) : null;
                if (String.IsNullOrEmpty(accessToken))
                {
                    throw new FileUploadException("No token for storage - {0}" + storageName);
                }

                // A second pass happens only after a 401 or "invalid token" answer, with a renewed
                // token. Every other outcome either breaks out on success or throws.
                for (int tryCnt = 0; tryCnt < 2; ++tryCnt)
                {
                    // Parameters and URL are rebuilt on each pass so that a renewed token is used.
                    var urlParams = GetUrlParams(fileUrl, isPartialUpload, pBegin, pEnd, fsLocal.Length, lastModTimeUtc);

                    var fullUrlString = $"{shareSoapUrl}UploadStorageFile.ashx?" +
                                        String.Join("&", urlParams.ToList().ConvertAll(kv => $"{kv.Key}={kv.Value}"));

                    // IsV12 without SSO data puts the token in the query string, and other
                    // versions use a Bearer header below.
                    if (_soapManager.IsV12 && sso == null)
                    {
                        fullUrlString += "&token=" + accessToken;
                    }

                    webRequest = (HttpWebRequest)WebRequest.Create(new Uri(fullUrlString));
                    webRequest.UserAgent = Constants.UserAgent;
                    webRequest.Proxy = SoapManager.Instance.GetProxy(webRequest.Proxy);

                    webRequest.Timeout = 300000; //5min
                    webRequest.Method = "POST";
                    webRequest.ContentType = "application/octet";

                    if (_soapManager.IsV12)
                    {
                        sso?.AddToWebRequest(webRequest);
                    }
                    else
                    {
                        webRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + accessToken);
                    }

                    // Gzip bodies have no known length, so ContentLength is set only for
                    // uncompressed uploads. It starts as the full file length and is narrowed to
                    // the range for partial uploads.
                    if (isZip)
                    {
                        webRequest.Headers.Add(HttpRequestHeader.ContentEncoding, "gzip");
                    }
                    else
                    {
                        webRequest.ContentLength = fsLocal.Length;
                    }

                    // Adds a Range header describing the part. pBegin 0 with pEnd -1 adds none.
                    if (isPartialUpload)
                    {
                        if (pBegin > 0 && pEnd >= 0)
                        {
                            webRequest.AddRange(pBegin, pEnd);
                        }
                        else if (pBegin > 0)
                        {
                            webRequest.AddRange(pBegin);
                        }
                        else if (pEnd >= 0)
                        {
                            webRequest.AddRange(0, pEnd);
                        }

                        // Replaces the -1 "to end" marker with the file length, so the send loop
                        // and the content length use the real end.
                        if (pEnd < 0)
                        {
                            pEnd = fsLocal.Length;
                        }

                        if (!isZip)
                        {
                            webRequest.ContentLength = pEnd - pBegin;
                        }
                        // Sends the client hash of the range so the server can check the part.
                        webRequest.Headers.Add(HttpRequestHeader.ContentMd5, md5hash);
                    }

                    if (useSso)
                    {
                        webRequest.UseDefaultCredentials = true;
                        webRequest.PreAuthenticate = true;
                    }

                    try
                    {
                        // Begin and End are called back to back, so getting the request stream
                        // blocks like a synchronous call.
                        var r = webRequest.BeginGetRequestStream(null, null);
                        outstream = webRequest.EndGetRequestStream(r);

                        outstream.ReadTimeout = 300000; //5min
                        outstream.WriteTimeout = 300000; //5min

                        Stream o = null;
                        if (isZip)
                        {
                            o = outstream;
                            // The GZipStream is created with leaveOpen true, so closing it later
                            // finishes the compressed data without closing the network stream kept
                            // in o.
                            outstream = new GZipStream(outstream, CompressionMode.Compress, true);
                        }

                        // Seeks on every attempt, which lets a retry resend the range from its
                        // start.
                        fsLocal.Seek(pBegin, SeekOrigin.Begin);
                        byte[] buffer = new byte[DownloadTask.UP_DOWN_LOAD_BUFFER_SIZE];

                        long i = pBegin;
                        long lastProgress = -1;

                        var dt = DateTime.UtcNow;

                        Logger.LogInformation("sending data  - {datalenth}", pEnd - pBegin);

                        // Copies at most one buffer per pass and never reads past pEnd.
                        // Cancellation is checked before each chunk and aborts the request through
                        // SyncAbortException.
                        while (i < pEnd)
                        {
                            if (cancellationTokenSource.Token.IsCancellationRequested)
                            {
                                Logger.LogInformation("sync aborted");
                                throw new SyncAbortException();
                            }
                            var length = (pEnd - i) > buffer.Length ? buffer.Length : (int)(pEnd - i);
                            var bytesRead = fsLocal.Read(buffer, 0, length);
                            outstream.Write(buffer, 0, bytesRead);
                            i += bytesRead;

                            // Progress is measured against the whole file. After 15,000,000 of
                            // 25,000,000 bytes it shows 60, and it is published when it rises or
                            // after 2 seconds.
                            long progress = 100 * i / fsLocal.Length;
                            if ((progress > lastProgress || DateTime.UtcNow.Subtract(dt).TotalSeconds > 2))
                            {
                                Item.ProgressPercent = (int)(100 * i / fsLocal.Length);
                                lastProgress = progress;
                                dt = DateTime.UtcNow;
                            }

                            // Yields the rest of the time slice to other ready threads.
                            Thread.Sleep(0);
                        }

                        outstream.Flush();
                        if (isZip)
                        {
                            // Closing the GZipStream writes the final compressed block, which must
                            // reach the server before the response is requested.
                            outstream.Close();//force close, because we read result after
                            if (o != null)
                            {
                                o.Flush();
                            }
                        }

                        Logger.LogInformation("getting response");
                        // Waits in 1-second slices so that a cancellation request can interrupt a
                        // slow server response.
                        var aRes = webRequest.BeginGetResponse(null, null);
                        while (!aRes.AsyncWaitHandle.WaitOne(1000))
                        {
                            if (cancellationTokenSource.Token.IsCancellationRequested)
                            {
                                Logger.LogInformation("wait for response aborted");
                                throw new SyncAbortException();
                            }
                        }

                        webResponse = (HttpWebResponse)webRequest.EndGetResponse(aRes);

                        Logger.LogInformation("response success");

                        // The hook returns Guid.Empty here. Subclasses can read an operation id
                        // from the response.
                        uploadResult.OperationId = GetOperationFromResponse(webResponse);

                        // A file size in the response body becomes RealServerSize, which
                        // DoAfterUpload checks against the server.
                        var result = HTTPResult.Read<UploadFileResult>(webResponse);
                        if (result?.FileInfo != null)
                        {
                            uploadResult.RealServerSize = result.FileInfo.ServerSize;
                        }

                        webResponse.Close();
                        Logger.LogInformation("response closed");
                        // Success leaves the retry loop.
                        break;
                    }
                    catch (SyncAbortException)
                    {
                        // Cancellation aborts the request and propagates unchanged.
                        try { webRequest.Abort(); } catch { }
                        Logger.LogWarning(" +++++ Upload was aborted!");
                        throw;
                    }
                    catch (Exception e)
                    {
                        // Any other failure aborts the request first and is then classified by
                        // HTTP status.
                        try { webRequest.Abort(); } catch { }

                        var hasDescription = false;

                        if (e is WebException we)
                        {
                            var httpError = we.Response as HttpWebResponse;
                            // Without an HTTP response the code is 0, so none of the status
                            // branches below match and the generic error applies.
                            var code = (HttpStatusCode)(httpError != null ? httpError.StatusCode : 0);
                            // Only the text before the first ';' of the status description is used
                            // in messages and in the token check.
                            var descr = string.IsNullOrEmpty(httpError?.StatusDescription)
                                ? ""
                                : httpError.StatusDescription
                                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)[0];

                            Logger.LogWarning("Error upload part, code - {code}, message - {descr}", code, descr);

                            // The error body is parsed before the response is closed, so the 500
                            // branch can use the server's result code and error case.
                            var uploadFileResult = HTTPResult.Read<UploadFileResult>(httpError);
                            if (httpError != null)
                            {
                                try
                                {
                                    httpError.Close();
                                }
                                catch { }
                            }

                            // если неверный токен в WSS, заново получаем проверяем токен - могли сменить без нашего ведома
                            // и попробуем еще раз
                            if (code == HttpStatusCode.Unauthorized || descr.ToLower().Contains("invalid token"))
                            {
                                Logger.LogWarning(" +++++ Got 401 from UploadStorageFile, need to renew Token!");
                                // A second authorization failure in the same call ends the upload.
                                if (tryCnt >= 1)
                                {
                                    throw new FileUploadException("Unauthorized: " + we.Message);
                                }

                                // A GetFileInfo call on the storage root is awaited before the
                                // token and SSO data are read again.
                                _driveFilesApi.GetFileInfo(storageName, string.Empty).Wait();
                                accessToken = _soapManager.IsV12 ? StorageSoapHandler.Instance.GetTokenForStorage(storageName) : _soapManager.AccessToken;
                                sso = _soapManager.IsV12 ? StorageSoapHandler.Instance.GetAuthData(storageName) : null;
                                if (String.IsNullOrEmpty(accessToken))
                                {
                                    throw new FileUploadException("No token for storage - {0}" + storageName);
                                }
                                // try again
                                continue;
                            }

                            // A 500 with a parsed body keeps the server's ResultCode and
                            // ErrorCase, which Process checks for NoFreeSpace. Without an error
                            // message the text reads "Unknown error. (ErrorCase, ResultCode)".
                            if (code == HttpStatusCode.InternalServerError && (uploadFileResult != null))
                            {
                                string errorMessage;
                                if (!String.IsNullOrEmpty(uploadFileResult.ErrorMessage))
                                {
                                    errorMessage = uploadFileResult.ErrorMessage;
                                }
                                else
                                {
                                    errorMessage = string.Format("{2} ({1}, {0})", uploadFileResult.ResultCode,
                                        uploadFileResult.ErrorCase, "Unknown error.");
                                }
                                Logger.LogWarning(errorMessage);
                                throw new FileUploadException(errorMessage)
                                {
                                    ResultCode = uploadFileResult.ResultCode,
                                    ErrorCase = uploadFileResult.ErrorCase
                                };
                            }

                            if (httpError != null)
                            {
                                // Status codes 502, 501 and 504 are all reported as a permission
                                // error.
                                if (code == HttpStatusCode.BadGateway || code == HttpStatusCode.NotImplemented || code == HttpStatusCode.GatewayTimeout)
                                {
                                    Logger.LogWarning("Permission denied, code - {code}, message - {descr}", code, descr);
                                    throw new FileUploadException("Permission denied: " + we.Message);
                                }

                                if (code == HttpStatusCode.HttpVersionNotSupported)
                                // -для установки блокировки на файл(-505);
                                // -для удаления блокировки(-505);
                                // -для обновления файла на сервере(-505, если файл заблокирован);
                                // -для сравнения размера и MD5 хэшей файла на сервере и локально(-505, если файл заблокирован)
                                {
                                    Logger.LogWarning("File is locked - {descr}", descr);
                                    throw new FileUploadException("File locked: " + descr);
                                }

                                // Status codes above 505 are server-specific values and are mapped
                                // one by one to messages.
                                if (code == (HttpStatusCode)506) // -для записи файла (-506)
                                {
                                    Logger.LogWarning("Quota error - {descr}", descr);
                                    throw new FileUploadException("Quota error: " + descr);
                                }

                                if (code == (HttpStatusCode)513)
                                {
                                    Logger.LogWarning("Restricted by IP: {message}", e.Message);
                                    throw new FileUploadException("Restricted by IP: " + e.Message);
                                }

                                if (code == (HttpStatusCode)515) // для записи в заблокированный на запись объект(-799);
                                {
                                    Logger.LogWarning("File checked out - {descr}", descr);
                                    // A checked-out file is reported with ResultCode -830 and the
                                    // FileCheckedOut case, so callers can react to it.
                                    throw new FileUploadException("File checked out: " + descr)
                                    {
                                        ResultCode = -830,
                                        ErrorCase = UploadFileResultErrorCase.FileCheckedOut
                                    };
                                }

                                // A 514 with a description is reported using that description
                                // alone. Without a description it falls through to the generic
                                // error below.
                                if (code == (HttpStatusCode)514) // для записи запрещенного расширения(-803);
                                {
                                    Logger.LogWarning("File type restricted - {descr}", descr);
                                    hasDescription = !string.IsNullOrEmpty(descr);
                                    if (hasDescription)
                                    {
                                        throw new FileUploadException(descr);
                                    }
                                }
                                else if (code == (HttpStatusCode)516) // загрузка файла с вирусом
                                {
                                    Logger.LogWarning("Virus detected.");
                                    throw new FileUploadException("Virus detected.");
                                }
                            }
                        }

                        // Every recognised status has thrown by this point, so any other error
                        // ends here.
                        if (!hasDescription)
                        {
                            Logger.LogError(e, " +++++ Unexpected upload error!");

                            // A SOAP error with its own message is reported with that message as
                            // is.
                            if (e is SoapHandlerException she)
                            {
                                if (!string.IsNullOrEmpty(she.ErrorMessage))
                                {
                                    throw new FileUploadException(she.ErrorMessage);
                                }
                            }
                            // This is the only throw in UploadPart that sets IsNetworkError, and
                            // that flag is what lets UploadPartWithAttemps retry.
                            throw new FileUploadException("Unexpected upload error: " + e.Message)
                            {
                                IsNetworkError = SoapHandler.IsNetworkError(e)
                            };
                        }
                    }
                }
            }
            finally
            {
                // Logs how long the part took, whatever the outcome.
                var dtFinish = DateTime.Now;
                var dt = dtFinish.Subtract(dtStarted);

                Logger.LogDebug("part: {part}, pBegin {pBegin}, pEnd: {pEnd}, dt: {dt}", part, pBegin, pEnd, dt);
            }
            // Reached after a successful break out of the attempt loop.
            return uploadResult;
        }

        /// <summary>
        /// Hook for subclasses. A non-empty id makes Process wait for a server-side operation.
        /// </summary>
        protected virtual Guid GetOperationFromResponse(HttpWebResponse resp)
        {
            return Guid.Empty;
        }

        /// <summary>
        /// Removes the local file through WinApiProvider. Failures are only logged, so the
        /// cancellation that follows still happens.
        /// </summary>
        private void DeleteFile()
        {
            try
            {
                if (File.Exists(Item.LocalPath))
                {
                    WinApiProvider.DeleteFile(Item.LocalPath);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, String.Empty);
            }
        }

        /// <summary>
        /// Builds a free copy name in the item's server folder: "report.txt" becomes "report -
        /// Copy.txt", then "report - Copy (2).txt", "(3)" and so on, comparing names
        /// case-sensitively. If listing the folder throws SoapHandlerException, the current
        /// candidate is returned. Other exception types propagate.
        /// </summary>
        public static string FindFileCopyName(StorageItem storageItem)
        {
            var baseName = Path.GetFileNameWithoutExtension(storageItem.Title) + " - Copy";
            var ext = Path.GetExtension(storageItem.Title);
            var destFilename = baseName + ext;

            try
            {
                IEnumerable<ESFileInfo> serverFolderContent =
                    SoapManager.Instance.DriveFilesApi.GetFiles(storageItem.Root.Title, storageItem.Parent.FileUrl).Result.Files;

                int i = 2;
                // The folder listing is fetched once, so names created on the server during the
                // loop are not seen.
                while (serverFolderContent.Any(f => f.FileName.Equals(destFilename)))
                {
                    destFilename = string.Format("{0} ({1}){2}", baseName, i, ext);
                    i++;
                }
            }
            catch (SoapHandlerException e)
            {
                Logger.LogWarning(e, String.Empty);
            }
            return destFilename;
        }
        
        /// <summary>
        /// обновляем данные файла в БД 
        /// </summary>
        /// <param name="fileInfo">данные с сервера</param>
        /// <param name="filepath">путь к файлу в локальном кэше</param>
        /// <param name="md5hash">вычисленный хэш для локального файла, при несоответствии хэш будет перезаписан, если не задан, то файл считаем не измененным</param>
        /// <param name="ESFile">данные локального кэша об этом файле</param>
        private void InsertInUpdate(ESFileInfo fileInfo, String filepath, string md5hash, ref ESFiles ESFile)
        {
            // A new row takes its Name from the path with RootPath's length removed, and its local
            // size and LMT from disk. A file missing from disk gets size -1.
            if (ESFile == null)
            {
                ESFile = new ESFiles();
                ESFile.Name = filepath.Remove(0, RootPath.Length);
                ESFile.LocalLMT = File.GetLastWriteTimeUtc(filepath);
                ESFile.LocalSize = File.Exists(filepath) ? GetLocalSize(filepath) : -1;
            }
            // The sentinel values set by DoAfterUpload (-1 and DateTime.MinValue) are filled from
            // disk here.
            if(ESFile.LocalSize == -1)
            {
                ESFile.LocalSize = File.Exists(filepath) ? GetLocalSize(filepath) : -1;
            }
            if (ESFile.LocalLMT == DateTime.MinValue)
            {
                ESFile.LocalLMT = File.GetLastWriteTimeUtc(filepath);
            }
            // An empty hash keeps the stored one.
            if (!String.IsNullOrEmpty(md5hash))
            {
                ESFile.MD5Hash = md5hash;
            }

            if (fileInfo != null)
            {
                ESFile.ServerLMT = fileInfo.ServerTime;
                ESFile.ServerSize = fileInfo.ServerSize;
                ESFile.ServerCreationTime = fileInfo.ServerCreationTime;
                ESFile.CheckedOutBy = fileInfo.CheckOutBy;
                ESFile.CheckedOutLock = fileInfo.CheckedOutLock;
                ESFile.Type = fileInfo.IsFolder ? (int)EsFileType.Folder : (int)EsFileType.File;
                ESFile.FileURL = fileInfo.ServerPath;
                ESFile.FileName = Path.GetFileName(fileInfo.ServerPath);
                // Keeps an existing file, link or folder event source. Any other value is set to
                // EsFile.
                if (ESFile.EventSource != (int)EsEventSource.EsFile && ESFile.EventSource != (int)EsEventSource.EsLink && ESFile.EventSource != (int)EsEventSource.EsFolder)
                {
                    ESFile.EventSource = (int)EsEventSource.EsFile;
                }
            }
            else
            {
                // Without server info, the server fields are left as they were and the row is
                // flagged as an error.
                ESFile.Error = true;
            }
        }
    }
}
