/*
 * Copies or moves a set of files and folders within one storage, then queues a sync of the
 * destination folder. The constructor checks the activity item and takes the drive root from the
 * first file. Process hands off to CopyMoveProcess, which either sends one batch request through
 * the drive files API and follows the returned operation, or walks the files one by one through
 * the SOAP storage handler. On the per-file path, a file whose SOAP call fails is requeued as its
 * own failed activity item while the rest continue. If every file fails this way, the original
 * item is removed from the queue and the collected messages are thrown together.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.Tasks;
using NLog;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using DorviVio.Windows.Common.Exceptions;
namespace DorviVio.Windows.Explorer.Tasks
{
    /// <summary>
    /// The batch path sends the first file's parent as the source folder for every name, so the
    /// files it handles are treated as siblings of one folder.
    /// </summary>
    public class CopyMoveFilesSameStorageTask : FileActivityTask
    {
        private IMessenger _messenger;
        /// <summary>
        /// Hides the inherited Logger so this class logs under its own class name.
        /// </summary>
        private static new Logger Logger =  LogManager.GetCurrentClassLogger();
        private IDbContextHelper _dbContextHelper;
        private IFileActivityHandler _fileActivityHandler;
        private StorageSoapHandler _storageSoapHandler;
        private IDriveFilesApi _driveFilesApi;
        private SoapManager _soapManager;
        private CopyMoveFileActivityItem _cmItem;
        private RootItem _rootItem;

        public CopyMoveFilesSameStorageTask(IMessenger messenger, IDbContextHelper dbContextHelper, IFileActivityHandler fileActivityHandler, StorageSoapHandler storageSoapHandler, IDriveFilesApi driveFilesApi, SoapManager soapManager, FileActivityItem item) : base(item)
        {
            _messenger = messenger;
            _dbContextHelper = dbContextHelper;
            _fileActivityHandler = fileActivityHandler;
            _storageSoapHandler = storageSoapHandler;
            _driveFilesApi = driveFilesApi;
            _soapManager = soapManager;
            // Rejects any item that is not a CopyMoveFileActivityItem with at least one file whose
            // first entry has a Root. Later code indexes Files[0] and reads _rootItem.StorageInfo
            // without checking again.
            _cmItem = Item as CopyMoveFileActivityItem;
            if (_cmItem == null)
            {
                throw new ArgumentException(@"Item must be of CopyMoveFileActivityItem type!", nameof(item));
            }
            if (_cmItem.Files == null || _cmItem.Files.Count == 0)
            {
                throw new ArgumentException(@"No files specified!", @"item.Files");
            }
            // The source drive root decides only whether background operations are required; the
            // storage name and path separator in the requests come from the destination folder's
            // root.
            _rootItem = _cmItem.Files[0].Root;
            if (_rootItem == null)
            {
                throw new ArgumentException(@"Cannot identify Drive!", @"item.Files[0].Root");
            }
        }

        protected override void Process()
        {
            CopyMoveProcess();
        }

        private void CopyMoveProcess()
        {
            Item.ProgressPercent = 0;
            var srcFiles = _cmItem.Files;
            var firstFile = srcFiles[0];
            var parentFolder = firstFile.Parent;
            var destFolder = _cmItem.DestinationFolder;
            var move = _cmItem.IsMove;
            var root = destFolder.Root;
            // Without a destination root or its storage info there is no storage name or separator
            // to use, so the method returns quietly: progress stays at 0 and no sync is queued.
            if (root == null || root.StorageInfo == null)
            {
                return;
            }
            var failedCount = 0;
            var pathSeparator = destFolder.Root.StorageInfo.PathSeparator;
            List<string> errors = [];
            List<string> srcNames = srcFiles.ConvertAll(f => f.Title);
            // The batch path is taken when the server is V13, or when the source storage needs
            // background operations and no rename targets were given. For example, a non-V13
            // server with background storage and DestinationNames = ["a.txt"] still goes file by
            // file.
            if (_soapManager.IsV13 ||
                (_rootItem.StorageInfo.IsBackgroundOperationsRequired &&
                    (_cmItem.DestinationNames == null || _cmItem.DestinationNames.Count == 0)
                )
            )
            {
                // Result blocks this task's thread until the API call completes; one request
                // carries every source name, the optional DestinationNames and the move flag.
                var response = _driveFilesApi.CopyMoveFiles(root.StorageInfo.Name, srcFiles[0].Parent.FileUrl, root.StorageInfo.Name, destFolder.FileUrl, srcNames, _cmItem.DestinationNames, move).Result;
                // Only a non-empty operation id is followed; a null id or Guid.Empty skips
                // ProcessOperation and goes straight to queuing the sync.
                if (response.OperationId != null)
                {
                    if (response.OperationId.Value != Guid.Empty)
                    {
                        ProcessOperation(response.OperationId.Value);
                    }
                }
            }
            else
            {
                string destUrl = null;
                for (var i = 0; i < srcFiles.Count; i++)
                {
                    // Progress is set before each file, so three files give 0, 33 and 66, and it
                    // reaches 100 only after the loop ends without cancellation.
                    Item.ProgressPercent = 100 * i / srcFiles.Count;
                    var srcFile = srcFiles[i];
                    // Cancellation stops before the next file; files already handled stay handled,
                    // and the destination sync is still queued after the loop.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                    // Decides whether a SOAP error on this file can be absorbed. With a single
                    // file it returns false, so the error is rethrown and the whole item fails.
                    // Otherwise it queues a separate failed item for just this file, carrying its
                    // rename target at index i if there is one, counts the failure, keeps the
                    // message and returns true so the loop continues.
                    Func<SoapHandlerException, bool> handleApiError = (shex) =>
                    {
                        Logger.Warn(shex);
                        if (srcFiles.Count == 1)
                        {
                            return false;
                        }
                        List<string> destName = _cmItem.DestinationNames != null && _cmItem.DestinationNames.Count > i
                            ? [_cmItem.DestinationNames[i]]
                            : null;
                        CopyMoveFileActivityItem faItem = new()
                        {
                            Files = [srcFile],
                            SharedFiles = null,
                            DestinationFolder = destFolder,
                            DestinationNames = destName,
                            IsMove = move,
                            IsSameStorage = true,
                            IsOnlineProvider = _cmItem.IsOnlineProvider,
                            Action = FileActivityAction.CopyMove,
                            LocalPath = _cmItem.LocalPath,
                            Status = FileActivityStatus.Failed,
                            ErrorMessage = shex.ErrorMessage,
                        };
                        // The queue is updated on the UI dispatcher without waiting. When there is
                        // no current Application or Dispatcher the failed item is not queued,
                        // though it is still counted.
                        System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
                        {
                            App.Instance.FileActivityHandler.AddToQueue(faItem);
                        });
                        failedCount++;
                        errors.Add(shex.ErrorMessage);
                        return true;
                    };
                    try
                    {
                        GuidSoapResult response = null;
                        if (move)
                        {
                            // A rename target moves the file to the full destination URL, as the
                            // copy below does; without one the file keeps its name.
                            if (_cmItem.DestinationNames == null || _cmItem.DestinationNames.Count <= i)
                            {
                                _storageSoapHandler.MoveFiles([srcFile.Title], srcFile.Parent.FileUrl,
                                    destFolder.FileUrl, root.StorageInfo.Name);
                            }
                            else
                            {
                                // Ensures a single separator between the folder URL and the new
                                // name; for example folder "/a", separator "/" and name "b.txt"
                                // give "/a/b.txt".
                                destUrl = destFolder.FileUrl.EndsWith(pathSeparator) ? destFolder.FileUrl : destFolder.FileUrl + pathSeparator;
                                _storageSoapHandler.MoveFile(srcFile.FileUrl, destUrl + _cmItem.DestinationNames[i],
                                    root.StorageInfo.Name);
                            }
                        }
                        else
                        {
                            // Copying a folder within its own parent folder is refused.
                            if (srcFiles[i].IsFolder && _cmItem.DestinationFolder.RelativePath.Equals(srcFiles[i].Parent.RelativePath))
                            {
                                throw new FileActivityException("Not supported!");
                            }
                            destUrl = destFolder.FileUrl;
                            if (!destUrl.EndsWith(pathSeparator))
                            {
                                destUrl += pathSeparator;
                            }
                            // Without a rename target the file is copied by name into the folder.
                            // With one, a single CopyFile to the full URL returns an operation id
                            // that is followed through ProcessOperation when it is not empty.
                            if (_cmItem.DestinationNames == null || _cmItem.DestinationNames.Count <= i)
                            {
                                _storageSoapHandler.CopyFiles([srcFile.Title], srcFile.Parent.FileUrl,
                                    destFolder.FileUrl, root.StorageInfo.Name);
                            }
                            else
                            {
                                destUrl += _cmItem.DestinationNames[i];
                                response = _storageSoapHandler.CopyFile(srcFile.FileUrl, destUrl,
                                    root.StorageInfo.Name);
                                if (response.Result != Guid.Empty)
                                {
                                    var result = ProcessOperation(response.Result).IsFinished;
                                }
                            }
                        }
                    }
                    catch (SoapHandlerException shex)
                    {
                        if (!handleApiError(shex))
                        {
                            throw;
                        }
                    }
                    catch (AggregateException aex)
                    {
                        // Handle throws a new AggregateException holding any inner exception the
                        // predicate rejects, so only SOAP errors that handleApiError absorbs are
                        // swallowed.
                        aex.Handle(_ex =>
                        {
                            return _ex is SoapHandlerException shex && handleApiError(shex);
                        });
                    }
                }
                // Reached only when every file failed through handleApiError. Each file already
                // has its own failed entry, so the original item is removed and one exception
                // carries all messages joined by newlines.
                if (failedCount == srcFiles.Count)
                {
                    Application.Current?.Dispatcher?.InvokeAsync(() =>
                    {
                        return App.Instance.FileActivityHandler.RemoveFromQueue(_cmItem, true);
                    });
                    throw new FileActivityException(string.Join("\n", errors));
                }
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    Item.ProgressPercent = 100;
                }
            }
            // The destination folder is resynced after both paths, including after a cancelled
            // loop or partial failures.
            FileActivitySyncItem syncItem = new(typeof(FolderSyncTask), destFolder);
            _fileActivityHandler.AddToQueue(syncItem);
        }
    }
}
