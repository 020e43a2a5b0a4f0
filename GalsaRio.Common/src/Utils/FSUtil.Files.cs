using System;
using System.Collections.Generic;
using System.IO;
using GalsaRio.Log;

namespace GalsaRio.Common.Utils
{
    /// <summary>
    /// File system helpers; this piece holds the checks and moves the sync engine makes on local
    /// files and folders.
    /// </summary>
    public static partial class FSUtil
    {
        /// <summary>
        /// True for items the sync leaves alone: Office owner files ("~$..."), ".tmp" files and the
        /// program's own temp, signature and delta files; with checkAttributes, also an existing
        /// item marked Hidden or System. A rename is judged by its new path, so a ".tmp" file
        /// renamed onto a real name (how editors finish a save) is not hidden.
        /// </summary>
        public static bool isFileHidden(string path, string oldPath = "", bool checkAttributes = true)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var name = path.TrimEnd('\\', '/');
            name = name.Substring(name.LastIndexOfAny(new[] { '\\', '/' }) + 1).ToLowerInvariant();
            if (name.StartsWith("~$") ||
                name.EndsWith(".tmp") ||
                name.EndsWith(Constants.EXT_ESTEMP) ||
                name.EndsWith(Constants.EXT_SIGNATURE) ||
                name.EndsWith(Constants.EXT_DELTA))
            {
                return true;
            }

            if (checkAttributes && (File.Exists(path) || Directory.Exists(path)))
            {
                try
                {
                    var attributes = File.GetAttributes(path);
                    return (attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0;
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the last write and creation times of the file or folder from Unix timestamps (UTC
        /// seconds); a time below 1 is left as it is. Failures are logged, or thrown when
        /// throwOnError is true.
        /// </summary>
        public static void SetTime(string path, long lastWriteTime, long creationTime, bool throwOnError = false)
        {
            try
            {
                bool isFolder = Directory.Exists(path);
                if (lastWriteTime > 0)
                {
                    if (isFolder)
                        Directory.SetLastWriteTimeUtc(path, lastWriteTime.DateTimeFromUnixTimestamp());
                    else
                        File.SetLastWriteTimeUtc(path, lastWriteTime.DateTimeFromUnixTimestamp());
                }
                if (creationTime > 0)
                {
                    if (isFolder)
                        Directory.SetCreationTimeUtc(path, creationTime.DateTimeFromUnixTimestamp());
                    else
                        File.SetCreationTimeUtc(path, creationTime.DateTimeFromUnixTimestamp());
                }
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw;
                }
                Logger.Warn(ex);
            }
        }

        /// <summary>
        /// True when the local file differs from the given size or last write time (to the second;
        /// the time in the same kind as the file's LastWriteTime, local); a missing file differs.
        /// </summary>
        public static bool CompareFiles(string filePath, long size, DateTime lastWriteTime)
        {
            var info = new FileInfo(filePath);
            if (!info.Exists)
            {
                return true;
            }
            var localTime = info.LastWriteTime;
            localTime = localTime.AddTicks(-(localTime.Ticks % TimeSpan.TicksPerSecond));
            var otherTime = lastWriteTime.AddTicks(-(lastWriteTime.Ticks % TimeSpan.TicksPerSecond));
            return info.Length != size || localTime != otherTime;
        }

        /// <summary>
        /// The temp file a download of the file is written to before it replaces the file.
        /// </summary>
        public static string GetESTempFilename(string filePath)
        {
            return filePath + Constants.EXT_ESTEMP;
        }

        /// <summary>
        /// The file's length, or defaultLength when the file is missing or can't be read.
        /// </summary>
        public static long GetFileLength(string filePath, long defaultLength)
        {
            try
            {
                var info = new FileInfo(filePath);
                return info.Exists ? info.Length : defaultLength;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
                return defaultLength;
            }
        }

        /// <summary>
        /// Moves or renames a file or folder. A change of case only ("Docs" to "docs") goes through
        /// a temporary name, because the file system takes both names for the same item.
        /// </summary>
        public static void MoveFile(string sourcePath, string destPath)
        {
            bool isFolder = Directory.Exists(sourcePath);
            Action<string, string> move = isFolder ? (Action<string, string>)Directory.Move : File.Move;

            if (!string.Equals(sourcePath, destPath, StringComparison.Ordinal) &&
                string.Equals(sourcePath, destPath, StringComparison.OrdinalIgnoreCase))
            {
                var tempPath = sourcePath + "." + Guid.NewGuid().ToString("N");
                move(sourcePath, tempPath);
                move(tempPath, destPath);
            }
            else
            {
                move(sourcePath, destPath);
            }
        }

        /// <summary>
        /// The files under the folder (all levels) that another process holds open, so that they
        /// can't be opened for exclusive access; empty when the folder doesn't exist.
        /// </summary>
        public static List<FileInfo> GetLockedFilesInFolder(string folderPath)
        {
            var lockedFiles = new List<FileInfo>();
            if (!Directory.Exists(folderPath))
            {
                return lockedFiles;
            }

            foreach (var path in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
            {
                var file = new FileInfo(path);
                try
                {
                    using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                    }
                }
                catch (IOException)
                {
                    lockedFiles.Add(file);
                }
                catch (UnauthorizedAccessException)
                {
                    // read-only or not ours to open: not locked by another process
                }
            }
            return lockedFiles;
        }

        /// <summary>
        /// Deletes the folder with everything in it, read-only items included; a missing folder is
        /// left alone.
        /// </summary>
        public static void WipeOffDirectory(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                return;
            }

            foreach (var path in Directory.GetFileSystemEntries(folderPath, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
            Directory.Delete(folderPath, true);
        }
    }
}
