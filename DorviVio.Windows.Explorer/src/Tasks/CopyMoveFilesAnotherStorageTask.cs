/*
 * Copies or moves a set of files into a destination folder on another storage through the drive
 * files API, then follows the server operation the call starts. Sources come either from the
 * item's Files, which supply the storage name, separator and URLs, or from its SharedFiles.
 * Shared-in files take their own path: they are grouped by share and sent to CopyItemsFromShared.
 * Every other source must sit directly in one folder, which is split off and sent as the origin
 * along with the bare names. Progress is set to 100 only when the task is not cancelled and has
 * not already returned.
 */
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class CopyMoveFilesAnotherStorageTask : FileActivityTask
    {
        #region Constructors
        public CopyMoveFilesAnotherStorageTask(IDriveFilesApi driveFilesApi, FileActivityItem item) :
            base(item)
        {
            _driveFilesApi = driveFilesApi;
        }
        #endregion

        #region Variables
        private IDriveFilesApi _driveFilesApi;
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        protected override void Process()
        {
            Item.Status = FileActivityStatus.Processing;
            Item.ProgressPercent = 0;

            // Every field below is read from this cast result, so the item passed in is expected
            // to be a CopyMoveFileActivityItem.
            var item = Item as CopyMoveFileActivityItem;
            var files = item.Files;
            var sharedFiles = item.SharedFiles;
            var destFolder = item.DestinationFolder;
            var isMove = item.IsMove;

            var isSharedIn = false;
            var rootDest = destFolder.Root;
            // Without a destination root and its storage info there is no target storage name, so
            // the task ends here and progress stays at 0.
            if (rootDest == null || rootDest.StorageInfo == null)
                return;

            string folderOrigin = null;
            var files2 = new List<string>();
            // These defaults stand when neither list is used. Shared-out links replace them with
            // the share id and a separator derived from the first link.
            var pathSep = "/";
            string sourceStorageName = null;
            if (files != null && files.Count > 0)
            {
                // Only the first file's root is checked, and its storage name and separator are
                // used for every file in the list.
                var rootSource = files.Count > 0 ? files[0].Root : null;
                if (rootSource == null || rootSource.StorageInfo == null)
                    return;

                sourceStorageName = rootSource.StorageInfo.Name;

                pathSep = rootSource.StorageInfo.PathSeparator;                
                files2 = files.ConvertAll(f => f.FileUrl);                

            } else if (sharedFiles != null && sharedFiles.Count > 0)
            {
                // The first shared file's mode decides the path taken for the whole list.
                var shareMode = sharedFiles[0].Mode;
                if (shareMode == ViewModel.SharedFiles.SharedFilesMode.SharedIn)
                {
                    isSharedIn = true;
                }
                else
                {
                    // For shared links the share id is passed where a storage name is expected.
                    sourceStorageName = sharedFiles[0].ShareId;
                    pathSep = FileCacheDbContext.GetSeparatorForLink(sharedFiles[0].Link);
                    files2 = sharedFiles.ConvertAll(f => f.Link);
                }
            }            
            YesNoSoapResult opRes = null;

            if (isSharedIn == true)
            {
                // Paths are grouped by parsed share id. For example, shares "7", "7" and "9" give
                // two entries, and share 7 holds two paths. A share id that is not an integer
                // makes int.Parse throw.
                List<CopySharedFileInfo> copyShared = new List<CopySharedFileInfo>();
                sharedFiles.ForEach(s =>
                {
                    var fileList = new string[] { s.DownloadPathWithTitle };
                    var csfi = copyShared.FirstOrDefault(cs => cs.ShareID == int.Parse(s.ShareId));
                    if (csfi != null)
                    {
                        csfi.FileList = csfi.FileList.Concat(fileList).ToArray();
                    }
                    else
                    {
                        copyShared.Add(new CopySharedFileInfo { ShareID = int.Parse(s.ShareId), FileList = fileList });
                    }
                });

                var asyncCopyItemsFromShared = _driveFilesApi.CopyItemsFromShared(rootDest.StorageInfo.Name, destFolder.FileUrl, copyShared);
                // Result blocks this thread until the API call completes.
                opRes = asyncCopyItemsFromShared.Result;
            }
            else
            {
                // Only the first file fixes the origin, which keeps everything up to and including
                // the last separator. With "/" as the separator, "/docs/a.txt" gives the origin
                // "/docs/" and the name "a.txt". When there is no separator the origin is "", and
                // any file that contains a separator then fails the check below.
                var fileOrigin = files2[0];
                var lastSep = fileOrigin.LastIndexOf(pathSep);
                folderOrigin = lastSep != -1 ? fileOrigin.Substring(0, lastSep + 1) : "";
                var allInOrigin = true;
                for (var i = 1; i < files2.Count; i++)
                {
                    if (cancellationTokenSource.IsCancellationRequested == true)
                        break;
                    // A file that does not start with the origin folder, or has a separator after
                    // it, sits in a different or deeper folder; only the first file's folder is
                    // checked against.
                    if (!files2[i].StartsWith(folderOrigin, System.StringComparison.Ordinal) ||
                        files2[i].IndexOf(pathSep, folderOrigin.Length) != -1)
                    {
                        allInOrigin = false;
                        break;
                    }
                }

                if (!allInOrigin)
                {
                    // Files from mixed folders stop the task with an exception before any server
                    // call is made.
                    throw new System.Exception("Source files must be all of the same folder!");
                }

                // A cancellation during the check above leaves allInOrigin true, so it is caught
                // here before any request is sent.
                if (cancellationTokenSource.IsCancellationRequested == true)
                {
                    return;
                }

                // Each entry is cut down to its name relative to the origin, because the API
                // receives the origin folder separately.
                for (var i = 0; i < files2.Count; i++)
                {
                    if (cancellationTokenSource.IsCancellationRequested == true)
                        break;
                    files2[i] = files2[i].Substring(folderOrigin.Length);
                }
                

                var asyncCopyMoveItems = _driveFilesApi.CopyMoveFiles(sourceStorageName, folderOrigin, rootDest.StorageInfo.Name,
                    destFolder.FileUrl, files2, null, isMove);

                opRes = asyncCopyMoveItems.Result;
            }

            // Without an operation id there is nothing to follow, and the task goes straight to
            // the final progress update.
            if (opRes.OperationId.HasValue == true)
            {
                var opResult = this.ProcessOperation(opRes.OperationId.Value);
                // A finished operation returns here and skips the 100% update below.
                if (opResult.IsFinished == true)
                    return;                
            }

            if (cancellationTokenSource.IsCancellationRequested == false)
            {
                Item.ProgressPercent = 100;
            }
        }
    }
}
