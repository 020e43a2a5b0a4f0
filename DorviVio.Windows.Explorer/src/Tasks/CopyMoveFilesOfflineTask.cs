/*
 * Copies or moves local files under the common root path into a local destination folder without
 * contacting the server. The files are handled in list order, and each destination name is taken
 * from DestinationNames at the same index when present, otherwise from the item's title.
 * Cancellation is checked before each file. Progress rises as an integer percentage after each
 * one.
 */
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalsaRio.Common.Utils;
using NLog;
using System.Collections.Generic;
using System.IO;

namespace DorviVio.Windows.Explorer.Tasks
{
    using DorviVio.Windows.FileActivity.ViewModel.Main;

    public class CopyMoveFilesOfflineTask : FileActivityTask
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        private CommonService _commonService;

        public CopyMoveFilesOfflineTask(FileActivityItem item, CommonService commonService) : base(item)
        {
            _commonService = commonService;
        }

        protected override void Process()
        {
            Item.ProgressPercent = 0;


            string rootPath = _commonService.RootPath;
            // The item must be a CopyMoveFileActivityItem, since its file list, names and move
            // flag are read directly.
            CopyMoveFileActivityItem item = Item as CopyMoveFileActivityItem;
            List<StorageItem> sitems = item.Files;
            List<string> destNames = item.DestinationNames;
            string localPath = item.LocalPath;
            bool isMove = item.IsMove;


            for (int i = 0; i < sitems.Count; i++)
            {
                // Stopping here leaves any files already processed in place and the progress at
                // its last value.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    break;
                }

                StorageItem sitem = sitems[i];

                // Despite its name, relPath holds the full local source path under RootPath.
                string relPath = Path.Combine(rootPath, sitem.RelativePath);
                // When DestinationNames is null or shorter than the file list, the remaining files
                // keep their own titles.
                string destPath = Path.Combine(localPath, destNames != null && destNames.Count > i ? destNames[i] : sitem.Title);

                if (isMove)
                {
                    FSUtil.MoveFile(relPath, destPath);
                }
                else
                {
                    // File.Copy without an overwrite flag throws if the destination already
                    // exists.
                    File.Copy(relPath, destPath);
                }

                // The check after the operation turns a silently missing result into a
                // FileActivityException that names both paths.
                if (!File.Exists(destPath))
                {
                    throw new FileActivityException($"Error {(isMove ? "mov" : "copy")}ing file '{relPath}' into '{destPath}' !");
                }

                // Integer arithmetic: with 3 files the progress goes 33, 66, 100.
                Item.ProgressPercent = 100 * (i+1) / sitems.Count;
            }

            if (!cancellationTokenSource.IsCancellationRequested)
            {
                Item.ProgressPercent = 100;
            }
        }
    }
}
