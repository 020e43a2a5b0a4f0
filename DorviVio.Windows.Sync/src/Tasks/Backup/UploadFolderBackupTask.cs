/*
 * Backs up one folder level. If the folder exists locally under RootPath, it first creates the
 * matching folder on the drive. It then lists the server files at the folder's URL, maps their
 * server paths onto the local root, merges them with the local top-level entries and builds one
 * FilesInProgress per non-hidden item: Upload for anything present locally, Download for anything
 * found only on the server. The collected entries are enqueued as backup child items of this task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Sync.Tasks.Backup
{
    public class UploadFolderBackupTask : LocalFileBackupTask
    {
        /// <summary>
        /// Accumulates across calls to ProcessBackup; entries are never removed.
        /// </summary>
        private List<ESFiles> uploadFiles = new List<ESFiles>();
        private UploadQueueService _uploadQueueService;

        public UploadFolderBackupTask(FileActivitySyncItem item,
                                      CommonService commonService,
                                      StorageSoapHandler storageSoap,
                                      IFileActivityHandler fileActivityHandler,
                                      IDbContextHelper dbContextHelper,
                                      SyncCommonService syncCommonService,
                                      IMessenger messenger,
                                      UploadQueueService uploadQueueService)
            : base(item,
                   commonService,
                   storageSoap,
                   fileActivityHandler,
                   dbContextHelper,
                   syncCommonService,
                   messenger)
        {
            _uploadQueueService = uploadQueueService;
        }

        protected override void ProcessBackup(ESFiles esFile)
        {
            if (System.IO.Directory.Exists(System.IO.Path.Combine(this.RootPath, esFile.Name)))
            {

                // Parent path is everything before the last separator: "A/B/C" with "/" gives
                // "A/B"; with no separator it stays empty.
                var dir = esFile.FileURL.LastIndexOf(Item.StorageItem.Root.StorageInfo.PathSeparator);

                string parentPath = "";
                if (dir != -1)
                {
                    parentPath = esFile.FileURL.Substring(0, dir);
                }

                // Waits synchronously for the folder to be created before listing files.
                this.DriveFilesApi.CreateFolder(((FileActivity.ViewModel.Main.StorageItem)(this.Item.StorageItem.Root)).Title, parentPath, this.Item.StorageItem.Title).Wait();
            }


            var folderPath = Item.LocalPath;

            var stgFiles = this.DriveFilesApi.GetFiles(((FileActivity.ViewModel.Main.StorageItem)(this.Item.StorageItem.Root)).Title, esFile.FileURL).Result.Files;

            // Server root, separator, machine name, separator: a root URL "/Backups" with "/" on
            // machine PC1 gives "/Backups/PC1/", which is replaced by RootPath to turn server
            // paths into local ones.
            var backupPath = ((FileActivity.ViewModel.Main.StorageItem)(this.Item.StorageItem.Root)).FileUrl + ((FileActivity.ViewModel.Main.StorageItem)(this.Item.StorageItem.Root)).PathSeparator + Environment.MachineName + ((FileActivity.ViewModel.Main.StorageItem)(this.Item.StorageItem.Root)).PathSeparator;

            string[] stgItems = stgFiles.Select(f => f.ServerPath.Replace(backupPath, this.RootPath)).ToArray();

            var localFSItems = System.IO.Directory.GetFileSystemEntries(folderPath, "*", System.IO.SearchOption.TopDirectoryOnly);

            // Union drops exact duplicates by string equality, so an item on both sides appears
            // once only when its mapped server path matches the local path exactly.
            foreach (var _item in localFSItems.Union(stgItems).ToArray())
            {

                if (FSUtil.isFileHidden(_item, "", true)) continue;

                var fileAction = QueueFileAction.Upload;

                // These defaults remain for directories and server-only items; only files found on
                // disk get a real size and write time.
                long localSize = -1;

                DateTime localLMT = DateTime.MinValue;

                var itemType = 0;

                // Strips the RootPath prefix: "C:\Root\Docs\a.txt" with RootPath "C:\Root" gives
                // "\Docs\a.txt"; an item shorter than RootPath throws here.
                var relPathFile = _item.Substring(this.RootPath.Length);

                if (System.IO.File.Exists(_item))
                {
                    var fInfo = new FileInfo(_item);

                    localSize = fInfo.Length;
                    localLMT = fInfo.LastWriteTime;

                    itemType = 2; //File
                }
                else if (System.IO.Directory.Exists(_item))
                {
                    itemType = 1; //Directory
                }
                else
                {
                    // Not on disk, so it exists only on the server: the type comes from the first
                    // server file whose RelativePath contains this relative path, folder giving 1
                    // and otherwise 2, and no match also gives 2.
                    fileAction = QueueFileAction.Download;
                    itemType = stgFiles.FirstOrDefault(f => f.RelativePath.IndexOf(relPathFile) != -1)?.IsFolder ?? false ? 1 : 2;
                }

                var fileToUpload = new FilesInProgress
                {
                    FileAction = fileAction,
                    Name = relPathFile,
                    Type = itemType,

                    LocalSize = localSize,
                    LocalLMT = localLMT,

                    FileName = Path.GetFileName(relPathFile),

                    StorageName = esFile.StorageName,
                    MappedFolderNewPath = this.RootPath
                };

                uploadFiles.Add(fileToUpload);

                // Checked after each item; returning here skips enqueueing, while the entries
                // already built stay in uploadFiles.
                if (cancellationTokenSource.IsCancellationRequested)
                    return;
            }


            // Everything collected so far in uploadFiles, including entries from earlier calls, is
            // enqueued relative to RootPath.
            _uploadQueueService.EnqueueUploadItems(uploadFiles, this.RootPath, SyncType.Backup).ForEach(_item => Item.AddChildItem(_item));
        }
    }
}
