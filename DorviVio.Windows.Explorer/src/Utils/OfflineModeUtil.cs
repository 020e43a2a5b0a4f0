/*
 * Lists the entries of one folder for offline use, built from the local disk and the downloads
 * database only. It joins the root and folder paths and reads the folder's subfolders and files,
 * skipping hidden ones. Each entry gets its local size and time, plus server times, size and path
 * from a database record found by its relative path. When no server path is known, the folder URL
 * plus the file name is used. Any exception is logged, and the entries gathered so far are
 * returned.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using GalsaRio.Common.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorviVio.Windows.Explorer.Utils
{
    /// <summary>
    /// This util is to get files and folders in a given folder path and url using only the local file system and databases (not the Net).
    /// </summary>
    public static class OfflineModeUtil
    {
        private static NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public static List<ESFileInfo> GetFiles(string rootPath, string folderPath, string folderUrl)
        {
            var files = new List<ESFileInfo>();

            try
            {

                var localPath = Path.Combine(rootPath, folderPath);

                var localFilesPath = Directory.GetFiles(localPath);
                var localFoldersPath = Directory.GetDirectories(localPath);

                // Folders are placed before files, and the result keeps that order.
                List<string> localItemsPath = new(localFoldersPath);
                localItemsPath.AddRange(localFilesPath);

                // Uses the shared DbContextHelper instance, not an injected one.
                var ctx = DbContextHelper.Instance.DownloadsDb;

                foreach (var path in localItemsPath)
                {
                    if (!FSUtil.isFileHidden(path, "", true))
                    {
                        // Drops the root and one separator character. With root "C:\Sync",
                        // "C:\Sync\Docs\a.txt" becomes "Docs\a.txt", which is the key used for the
                        // database lookup below.
                        var relPath = path.Substring(rootPath.Length + 1);

                        // An entry counts as a folder when it came from the directory listing.
                        // Folders get size 0 and their own last write time.
                        var isFolder = localFoldersPath.Contains(path);

                        var esFile = ctx.FindOneFileByName(relPath);

                        var fsInfo = (!isFolder) ? (FileSystemInfo)new FileInfo(path) : (FileSystemInfo)new DirectoryInfo(path);

                        var esFileInfo = new ESFileInfo()
                        {
                            FileName = Path.GetFileName(path),
                            RelativePath = relPath,
                            IsFolder = isFolder,
                            LocalSize = isFolder ? 0 : ((FileInfo)fsInfo).Length,
                            LocalTime = fsInfo.LastWriteTimeUtc,
                        };

                        if (esFile != null)
                        {
                            esFileInfo.ServerCreationTime = esFile.ServerCreationTime;
                            esFileInfo.ServerTime = esFile.ServerLMT;
                            esFileInfo.ServerPath = esFile.FileURL;
                            esFileInfo.ServerSize = esFile.ServerSize;
                        }
                        if (string.IsNullOrEmpty(esFileInfo.ServerPath))
                            esFileInfo.ServerPath = folderUrl + esFileInfo.FileName;

                        files.Add(esFileInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // After an error, such as a missing folder, this returns whatever was added before the
            // failure, possibly an empty list.
            return files;
        }
    }
}
