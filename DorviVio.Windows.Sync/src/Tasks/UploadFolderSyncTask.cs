/*
 * Creates a server folder through the base task, then queues the folder's local contents for
 * upload. It lists only the folder's top-level entries, skips hidden ones, and builds one queue
 * entry per file or subfolder with a Move_To action. All entries are passed to the upload queue
 * service in one call.
 */
using DorviVio.Windows.Common.Soap;
using System;
using System.Collections.Generic;
using System.IO;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using DorviVio.Windows.Common;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Sync.Tasks.Local;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Sync.Tasks
{
    public class UploadFolderSyncTask : Local.CreateFolderSyncTask
    {
        private DorviVio.Windows.Sync.Services.UploadQueueService _uploadQueueService;

        public UploadFolderSyncTask(DorviVio.Windows.Sync.Timers.FileActivitySyncItem item,
            IFileActivityHandler fileActivityHandler,
            DorviVio.Windows.Common.Services.CommonService commonService,
            DorviVio.Windows.Common.Soap.StorageSoapHandler storageSoap,
            IDbContextHelper dbContextHelper,
            Sync.Services.SyncCommonService syncCommonService,
            IMessenger messenger,
            DorviVio.Windows.Sync.Services.UploadQueueService uploadQueueService) : base(item,
                commonService, storageSoap, fileActivityHandler, dbContextHelper, syncCommonService, messenger)
        {
            _uploadQueueService = uploadQueueService;
        }


        override protected EventIdSoapResult ProcessSyncFile(ESFiles esFile)
        {
            // The listing below runs whatever the base call returned, including null or an error
            // result.
            var res = base.ProcessSyncFile(esFile);
            var newPathStorage = Path.Combine(RootPath, esFile.Name);

            // A folder missing locally yields no entries, so an empty list is enqueued.
            string[] paths = Directory.Exists(newPathStorage) ? Directory.GetFileSystemEntries(newPathStorage, "*", SearchOption.TopDirectoryOnly) : new string[] { };

            var itemsToCreate = new List<ESFiles>();
            foreach (var path in paths)
            {
                if (!GalsaRio.Common.Utils.FSUtil.isFileHidden(path, "", true))
                {
                    int type = 0;
                    long localSize = -1;
                    DateTime localLMT = DateTime.MinValue;

                    // Makes the path relative by removing the RootPath prefix. For example,
                    // RootPath "C:\Sync\" and entry "C:\Sync\Docs\a.txt" give "Docs\a.txt".
                    string fileURL = path.Substring(RootPath.Length);
                    if (System.IO.File.Exists(path))
                    {
                        FileInfo fileInfo = new FileInfo(path);
                        localSize = fileInfo.Length;
                        localLMT = fileInfo.LastWriteTime;
                        // Type 2 is a file with its size and last write time; type 1 is a folder,
                        // which keeps size -1 and DateTime.MinValue; an entry that is neither
                        // stays type 0.
                        type = 2;
                    }
                    else if (Directory.Exists(path))
                    {
                        type = 1;
                    }
                    // Add file to Sync Queue
                    FilesInProgress dbFile = new FilesInProgress()
                    {
                        FileAction = QueueFileAction.Move_To,
                        Name = fileURL,
                        Type = type,
                        LocalSize = localSize,
                        LocalLMT = localLMT,
                        FileName = System.IO.Path.GetFileName(fileURL)
                    };
                    itemsToCreate.Add(dbFile);

                    // Returning here on cancellation drops every entry collected so far, so
                    // nothing from this folder is enqueued.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        return res;
                    }
                }
            }

            // One call enqueues all entries with the default sync type.
            _uploadQueueService.EnqueueUploadItems(
                itemsToCreate, RootPath, DorviVio.Windows.Sync.Services.SyncType.Default);

            return res;
        }
    }
}
