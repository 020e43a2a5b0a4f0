/*
 * Keeps a local cache of file records in three Entity Framework tables (restricted folders, files
 * and files in progress) and offers lookup, add, remove, rename and update helpers over them.
 * Every helper takes one static lock, and most end in the overridden SaveChanges. That override
 * snapshots the changed entities, saves with up to three attempts on concurrency conflicts, then
 * posts one DbItemMessage per changed entity through the optional messenger. Methods with a
 * doCommit flag let callers batch several edits into a single save. CreateDatabaseIfNotExist seeds
 * the database file from an embedded resource, and CheckUpgradeDb probes each table and adds
 * missing tables or columns before the context is used.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Text.RegularExpressions;
using System.Data.Entity.Core;
using DorviVio.Windows.LocalStore.Messaging;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.LocalStore.Exceptions;
using GalsaRio.Log;
using System.IO;
using GalsaRio.Common.Utils;
using System.Collections.Generic;

namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Abstract base for the cache context; the constructor hands the given connection to the base
    /// class as owned, so disposing the context also disposes the connection.
    /// </summary>
    public abstract class FileCacheDbContext : DbContext, IFilesCacheDb
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of every subclass in the process; C#
        /// lock is re-entrant, which lets locked methods such as AddFile call RemoveFile and
        /// SaveChanges, which lock again on the same thread, without deadlock.
        /// </summary>
        public static object oLock = new object();

        #region Restricted Folders
        // Restricted folders.
        //
        public List<RestrictedFolder> GetAllRestrictedFoldersForSite(string siteUrl)
        {
            lock (oLock)
            {
                // Prefix match with both sides lower-cased inside the query, so case is ignored.
                var dbs2 = RestrictedFolders
                    .Where(f => f.FolderUrl.ToLower().StartsWith(siteUrl.ToLower()));
                return dbs2.ToList();
            }
        }

        public bool RestrictedFolderExists(string folderUrl)
        {
            lock (oLock)
            {
                // Matches the folder itself or any stored folder that is a prefix of it, ignoring
                // case; with "/s/lib" stored, both "/s/lib" and "/s/lib/sub" count as existing.
                var result = RestrictedFolders.Where(f => f.FolderUrl.ToLower() == folderUrl.ToLower() || folderUrl.ToLower().StartsWith(f.FolderUrl.ToLower()));
                return result.ToList().Count > 0;
            }
        }

        public DateTime RestrictedFolderLastSyncTime(string folderUrl)
        {
            lock (oLock)
            {
                var result = RestrictedFolders.Where(f => f.FolderUrl.ToLower() == folderUrl.ToLower()).Select(f => f.LastSyncTime);
                // Exact, case-insensitive match; Count and First run as two queries, and
                // DateTime.MinValue is returned when no row matches.
                return result.Count() > 0 ? result.First() : DateTime.MinValue;
            }
        }

        public int? RestrictedFolderLastEventId(string folderUrl)
        {
            lock (oLock)
            {
                var result = RestrictedFolders.Where(f => f.FolderUrl.ToLower() == folderUrl.ToLower()).Select(f => f.LastEventId);
                // Returns null both when no folder matches and when the matching row's LastEventId
                // is null.
                return result.Count() > 0 ? result.First() : (int?)null;
            }
        }

        public bool RestrictedFolderHasFile(string fileUrl)
        {
            lock (oLock)
            {
                // True when the file URL starts with any stored folder URL, ignoring case, so
                // files in nested subfolders of a restricted folder also count.
                var result = RestrictedFolders.Where(f => fileUrl.ToLower().StartsWith(f.FolderUrl.ToLower()));
                return result.ToList().Count > 0;
            }
        }

        public void AddRestrictedFolder(RestrictedFolder folder, bool doCommit = true)
        {
            lock (oLock)
            {
                // Because the existence check also matches ancestors, a folder under an already
                // restricted folder is not added, and an exact duplicate is not added either;
                // nothing happens in either case.
                var exists = RestrictedFolderExists(folder.FolderUrl);
                if (!exists)
                {
                    RestrictedFolders.Add(folder);
                    // With doCommit false the new row stays Added in the change tracker until a
                    // later SaveChanges.
                    if (doCommit) SaveChanges();
                }
            }
        }

        public void RemoveFolderRestriction(System.Linq.Expressions.Expression<Func<RestrictedFolder, bool>> predicate)
        {
            lock (oLock)
            {
                // Every row matching the predicate is removed, and the save is always done here,
                // with no doCommit option.
                var foundList = RestrictedFolders.Where(predicate);
                foreach (var f in foundList)
                {
                    RestrictedFolders.Remove(f);
                }
                SaveChanges();
            }
        }

        public void UpdateRestrictedFolder(RestrictedFolder restrictedFolder, Action<RestrictedFolder> action)
        {
            lock (oLock)
            {
                try
                {
                    // Entry on an object the context does not track gives a Detached entry; the
                    // tracked or stored row with the same Id is then fetched instead, and the
                    // action runs on that row, not on the passed object.
                    var dbEntityEntry = Entry(restrictedFolder);
                    if (dbEntityEntry != null && dbEntityEntry.State == System.Data.Entity.EntityState.Detached)
                    {
                        // An Id of 0 or less means there is no stored row to look up, so the entry
                        // becomes null and the ArgumentException below is thrown.
                        dbEntityEntry = restrictedFolder.Id > 0 ? Entry(RestrictedFolders.Where(f => f.Id == restrictedFolder.Id).SingleOrDefault()) : null;
                    }
                    if (dbEntityEntry != null)
                    {
                        action(dbEntityEntry.Entity);
                        // Marking the whole entity Modified makes the save write every column, not
                        // only the ones the action changed.
                        dbEntityEntry.State = System.Data.Entity.EntityState.Modified;
                        SaveChanges();
                    }
                    else
                    {
                        throw new ArgumentException("File do not belong this DbContext!", "file");
                    }
                }
                catch (OptimisticConcurrencyException ex)
                {
                    // A concurrency conflict is only logged; the method returns normally, so the
                    // caller is not told the update did not go through.
                    Logger.LogW("!!!!! UpdateFile WARNING - <OptimisticConcurrencyException>: {0}", ex.Message);
                    Logger.LogW("!!!!! UpdateFile WARNING - Folder info: {0}, LastSyncTime: {1}, LastEventId: {2}",
                        restrictedFolder.FolderUrl, restrictedFolder.LastSyncTime, restrictedFolder.LastEventId);
                }
            }
        }
        #endregion

        #region FilesInProgress
        // FilesInProgress
        //
        public void AddFileInProgress(ESFiles file)
        {
            // Overload that saves immediately.
            AddFileInProgress(file, true);
        }
        public void AddFileInProgress(ESFiles file, bool doCommit)
        {
            lock (oLock)
            {
                // Removes every pending entry with the same name without saving, so that removal
                // and the add below go out together in one save, replacing earlier entries for
                // that name.
                RemoveFileInProgress(file.Name, false);
                FilesInProgress.Add(new FilesInProgress(file));
                if (doCommit) SaveChanges();
            }
        }

        public void RemoveFileInProgress(string name)
        {
            RemoveFileInProgress(name, true);
        }
        public void RemoveFileInProgress(string name, bool doCommit)
        {
            lock (oLock)
            {
                // Removes all entries with this exact name, not just the first one as RemoveFile
                // does for the Files table.
                var foundList = FilesInProgress.Where(f => f.Name == name);
                foreach (var f in foundList)
                {
                    FilesInProgress.Remove(f);
                }
                if (doCommit) SaveChanges();
            }
        }

        public void RemoveFilesInProgress(System.Linq.Expressions.Expression<Func<FilesInProgress, bool>> predicate)
        {
            lock (oLock)
            {
                // Removes every match and always saves.
                var foundList = FilesInProgress.Where(predicate);
                foreach (var f in foundList)
                {
                    FilesInProgress.Remove(f);
                }
                SaveChanges();
            }
        }

        public void RemoveFilesInProgressStartsWith(string startsWith)
        {
            RemoveFilesInProgressStartsWith(startsWith, true);
        }
        public void RemoveFilesInProgressStartsWith(string startsWith, bool doCommit)
        {
            lock (oLock)
            {
                // Prefix match on Name; passing a folder path removes the folder entry and the
                // entries under it, and doCommit false leaves the removals pending.
                var foundList = FilesInProgress.Where(f => f.Name.StartsWith(startsWith));
                foreach (var f in foundList)
                {
                    FilesInProgress.Remove(f);
                }
                if (doCommit) SaveChanges();
            }
        }

        public ESFiles FindOneFileInProgressByName(string name)
        {
            lock (oLock)
            {
                var result = FilesInProgress.Where(f => f.Name == name);
                // Returns null when nothing matches; Count and First run as two separate queries.
                return result.Count() > 0 ? result.First() : null;
            }
        }

        public List<ESFiles> FindAllFilesInProgressStartsWith(string startsWith)
        {
            lock (oLock)
            {
                var result = FilesInProgress.Where(f => f.Name.StartsWith(startsWith));
                // Materializes the matches, then converts each FilesInProgress entity to ESFiles.
                return result.ToList().ConvertAll<ESFiles>(f => f);
            }
        }

        public List<ESFiles> FindAllFilesInProgress(System.Linq.Expressions.Expression<Func<FilesInProgress, bool>> predicate)
        {
            lock (oLock)
            {
                var result = FilesInProgress.Where(predicate);
                return result.ToList().ConvertAll<ESFiles>(f => f);
            }
        }

        /// <summary>
        /// Overload without a per-entry callback.
        /// </summary>
        public List<ESFiles> RenameAllFilesInProgress(string oldName, string newName, string oldUrl, string newUrl, bool isFolder) => RenameAllFilesInProgress(oldName, newName, oldUrl, newUrl, isFolder, null);

        public List<ESFiles> RenameAllFilesInProgress(string oldName, string newName, string oldUrl, string newUrl, bool isFolder, Action<FilesInProgress> action)
        {
            lock (oLock)
            {
                // For a folder, the match takes the folder entry and every entry under it; the
                // appended backslash keeps "A\B" from matching a sibling such as "A\Bx".
                var result = isFolder ?
                  FilesInProgress.Where(f => f.Name == oldName || f.Name.StartsWith(oldName + "\\")) :
                  FilesInProgress.Where(f => f.Name == oldName);

                foreach (var f in result)
                {
                    if (f.Name == f.OldName)
                    {
                        f.OldName = f.Name;
                    }

                    // Swaps the old prefix for the new one: renaming "A\B" to "A\C" turns
                    // "A\B\x.txt" into "A\C" + "\x.txt" = "A\C\x.txt", and FileName becomes
                    // "x.txt".
                    f.Name = newName + f.Name.Substring(oldName.Length);
                    f.FileName = Path.GetFileName(f.Name);
                    // The URL prefix is swapped the same way: with oldUrl "/s/A/B" and newUrl
                    // "/s/A/C", "/s/A/B/x.txt" becomes "/s/A/C/x.txt"; nothing changes when either
                    // URL is null or empty.
                    if (!String.IsNullOrEmpty(oldUrl) && !String.IsNullOrEmpty(newUrl) && f.FileURL.Length >= oldUrl.Length)
                    {
                        // As in RenameAllFiles, an entry whose FileURL is shorter than oldUrl, such
                        // as one not yet uploaded, keeps its URL.
                        f.FileURL = newUrl + f.FileURL.Substring(oldUrl.Length);
                    }

                    if (action != null)
                    {
                        // Runs after the rename, so the callback sees the new Name, FileName and
                        // FileURL.
                        action(f);
                    }
                }
                // Nothing is saved here; the caller must call SaveChanges. The query runs again
                // against the still-unchanged stored names, and Entity Framework hands back the
                // already tracked instances, so the list holds the renamed entities.
                return result.ToList().ConvertAll<ESFiles>(f => f);
            }
        }

        public void ForEachFilesInProgress(Action<FilesInProgress> action)
        {
            lock (oLock)
            {
                try
                {
                    // Iterates a snapshot list while holding the lock, so the action may edit or
                    // remove entities; throwing FileCacheForEachBreakException from the action
                    // ends the loop early and quietly, while any other exception reaches the
                    // caller.
                    FilesInProgress.ToList().ForEach(action);
                }
                catch (FileCacheForEachBreakException)
                { }
            }
        }

        public void UpdateFileInProgress(FilesInProgress file, Action<FilesInProgress> action)
        {
            lock (oLock)
            {
                try
                {
                    // Same lookup as UpdateRestrictedFolder: a detached object is swapped for the
                    // tracked row with its Id, and the action edits that row before a full-row
                    // save.
                    var dbEntityEntry = Entry(file);
                    if (dbEntityEntry != null && dbEntityEntry.State == System.Data.Entity.EntityState.Detached)
                    {
                        dbEntityEntry = file.Id > 0 ? Entry(FilesInProgress.Where(f => f.Id == file.Id).SingleOrDefault()) : null;
                    }
                    if (dbEntityEntry != null)
                    {
                        action(dbEntityEntry.Entity);
                        dbEntityEntry.State = System.Data.Entity.EntityState.Modified;
                        SaveChanges();
                    }
                    else
                    {
                        throw new ArgumentException("File do not belong this DbContext!", "file");
                    }
                }
                catch (OptimisticConcurrencyException ex)
                {
                    // The conflict is logged and swallowed; the logged sizes and times come from
                    // the passed object, which may be a detached copy rather than the row the
                    // action changed.
                    Logger.LogW("!!!!! UpdateFile WARNING - <OptimisticConcurrencyException>: {0}", ex.Message);
                    Logger.LogW("!!!!! UpdateFile WARNING - File info: {0}, ServerSize: {1}, Local Size: {2}, ServerLMT: {3}, ServerCT: {4}, LocalLMT: {5}",
                        file.Name, file.ServerSize, file.LocalSize, DateTimeUtil.DateTimeFromUnixTimestamp(file.ServerLMT),
                        DateTimeUtil.DateTimeFromUnixTimestamp(file.ServerCreationTime), file.LocalLMT);
                }
            }
        }
        #endregion

        #region Files
        // Files
        //
        public void AddFile(ESFiles file)
        {
            AddFile(file, true);
        }
        public void AddFile(ESFiles file, bool doCommit)
        {
            lock (oLock)
            {
                // Removes only the first stored entry with this name, without saving, then adds
                // the new row, so both changes go out in one save when doCommit is true.
                RemoveFile(file.Name, false);
                Files.Add(new Files(file));
                if (doCommit) SaveChanges();
            }
        }

        // Note: This does not do commit after each add; instead, do batch save changes
        public void AddFiles(List<ESFiles> files)
        {
            lock (oLock)
            {
                foreach (ESFiles f in files)
                {
                    // Each add passes doCommit false; the single save below writes all of them and
                    // sends all their change messages together.
                    AddFile(f, false);
                }
                SaveChanges();
            }
        }

        public Files RemoveFile(string name)
        {
            return RemoveFile(name, true);
        }
        public Files RemoveFile(string name, bool doCommit)
        {
            lock (oLock)
            {
                // Returns the removed entity, or null when no entry had this name; with doCommit
                // true the save runs even when nothing was removed.
                var found = Files.Where(f => f.Name == name);
                var toBeRemoved = found.FirstOrDefault();
                if (toBeRemoved != null)
                {
                    Files.Remove(toBeRemoved);
                }
                if (doCommit) SaveChanges();
                return toBeRemoved;
            }
        }

        public bool RemoveFileByIndex(ESFiles file, Int32 index)
        {
            lock (oLock)
            {
                var result = Files.Select(f => f);
                // The index is first checked against the row count; then the row at that position
                // in Id order is taken, so index 2 is the entry with the third-lowest Id.
                if (index >= 0 && index < result.Count())
                {
                    var foundFile = result.OrderBy(f => f.Id).Skip(index).Take(1).FirstOrDefault();
                    // Removes only if Name and Action still match the given file, so a different
                    // row that now sits at this position is not deleted; false is returned
                    // otherwise.
                    if (foundFile.Name == file.Name && foundFile.Action == file.Action)
                    {
                        Files.Remove(foundFile);
                        SaveChanges();
                        return true;
                    }
                }
            }
            return false;
        }

        public void RemoveFiles(List<ESFiles> files)
        {
            lock (oLock)
            {
                foreach (ESFiles f in files)
                {
                    // Each removal is left uncommitted; the one save at the end writes them all.
                    RemoveFile(f.Name, false);
                }
                SaveChanges();
            }
        }

        public void RemoveFiles(System.Linq.Expressions.Expression<Func<Files, bool>> predicate)
        {
            lock (oLock)
            {
                // Every match is removed and the save always runs.
                var foundList = Files.Where(predicate);
                foreach (var f in foundList)
                {
                    Files.Remove(f);
                }
                SaveChanges();
            }
        }

        public void RemoveFilesStartsWith(string startsWith) {
            RemoveFilesStartsWith(startsWith, true);
        }
        public void RemoveFilesStartsWith(string startsWith, bool doCommit)
        {
            lock (oLock)
            {
                // Prefix match on Name; doCommit false leaves the removals pending for a later
                // save.
                var foundList = Files.Where(f => f.Name.StartsWith(startsWith));
                foreach (var f in foundList)
                {
                    Files.Remove(f);
                }
                if (doCommit) SaveChanges();
            }
        }

        public bool ExistsFile(string name)
        {
            lock (oLock)
            {
                var result = Files.Where(f => f.Name == name);
                // Exact name match; true when at least one entry has this name.
                return result.Count() > 0;
            }
        }

        public bool ExistsFileStartsWith(string startsWith)
        {
            lock (oLock)
            {
                var result = Files.Where(f => f.Name.StartsWith(startsWith));
                return result.Count() > 0;
            }
        }

        public bool ExistsFileEndsWith(string endsWith)
        {
            lock (oLock)
            {
                var result = Files.Where(f => f.Name.EndsWith(endsWith));
                return result.Count() > 0;
            }
        }

        public bool ExistsFileCheckedOut(string name)
        {
            lock (oLock)
            {
                var result = Files.Where(f => f.Name == name);
                // True only when an entry with this name exists and the first such entry has a
                // non-empty CheckedOutBy.
                return result.Count() > 0 && !string.IsNullOrEmpty(result.First().CheckedOutBy);
            }
        }

        public ESFiles FindOneFileByName(string name)
        {
            lock (oLock)
            {
                var result = Files.Where(f => f.Name == name);
                // Returns null when nothing matches; Count and First are two queries.
                return result.Count() > 0 ? result.First() : null;
            }
        }

        public ESFiles FindOneFileByOldName(string oldName)
        {
            lock (oLock)
            {
                // Looks up by OldName, which the rename methods set, so an entry can be found by
                // the name it had before a rename.
                var result = Files.Where(f => f.OldName == oldName);
                return result.Count() > 0 ? result.First() : null;
            }
        }

        public ESFiles FindOneFileByUrl(string url)
        {
            lock (oLock)
            {
                // Exact URL match; null when no entry has this URL.
                var result = Files.Where(f => f.FileURL == url);
                return result.Count() > 0 ? result.First() : null;
            }
        }

        public List<ESFiles> FindAllFiles(System.Linq.Expressions.Expression<Func<Files, bool>> predicate)
        {
            lock (oLock)
            {
                var dbs2 = Files
                              .Where(predicate);
                // Materializes all matches, then converts each Files entity to ESFiles.
                return dbs2.ToList().ConvertAll<ESFiles>(f => f);
            }
        }
        public List<ESFiles> FindAllFilesStartsWith(string startsWith)
        {
            lock (oLock)
            {
                // Prefix match on Name, as in RemoveFilesStartsWith.
                var result = Files.Where(f => f.Name.StartsWith(startsWith));
                return result.ToList().ConvertAll<ESFiles>(f => f);
            }
        }

        /// <summary>
        /// Overload without a per-entry callback.
        /// </summary>
        public List<ESFiles> RenameAllFiles(string oldName, string newName, string oldUrl, string newUrl, bool isFolder) => RenameAllFiles(oldName, newName, oldUrl, newUrl, isFolder, null);

        public List<ESFiles> RenameAllFiles(string oldName, string newName, string oldUrl, string newUrl, bool isFolder, Action<Files> action)
        {
            lock (oLock)
            {
                var result = isFolder ? 
                    Files.Where(f => f.Name == oldName || f.Name.StartsWith(oldName + "\\")) :
                    Files.Where(f => f.Name == oldName);

                foreach (var f in result)
                {
                    // For a pending rename inside the renamed folder, OldName is moved under the
                    // new folder too: OldName "A\B\y.txt" becomes "A\C\y.txt" when "A\B" is
                    // renamed to "A\C".
                    if (f.Action == ESFiles.FILE_RENAME && !string.IsNullOrEmpty(f.OldName) && f.OldName.StartsWith(oldName + "\\"))
                    {
                        f.OldName = newName + f.OldName.Substring(oldName.Length);
                    }
                    else if (f.Name == oldName)
                    {
                        // The entry named exactly oldName records its name from before this
                        // rename; entries under a folder that are not pending renames keep their
                        // OldName.
                        f.OldName = f.Name;
                    }

                    // Same prefix swap as in RenameAllFilesInProgress: "A\B\x.txt" becomes
                    // "A\C\x.txt".
                    f.Name = newName + f.Name.Substring(oldName.Length);
                    f.FileName = Path.GetFileName(f.Name);
                    // The URL prefix is swapped only when both URLs are given and FileURL is at
                    // least as long as oldUrl; shorter URLs are kept.
                    if (!String.IsNullOrEmpty(oldUrl) && !String.IsNullOrEmpty(newUrl) && f.FileURL.Length >= oldUrl.Length)
                    {
                        f.FileURL = newUrl + f.FileURL.Substring(oldUrl.Length);
                    }

                    if (action != null)
                    {
                        action(f);
                    }
                }
                // Not saved here; the re-run query returns the tracked instances, which already
                // carry the new names.
                return result.ToList().ConvertAll<ESFiles>(f => f);
            }
        }

        public bool FolderForFileExists(string fileRelPath, out string folderName)
        {
            lock (oLock)
            {
                // Takes everything before the last backslash, so "A\B\x.txt" gives "A\B"; a path
                // with no backslash makes LastIndexOf return -1, and Substring then throws
                // ArgumentOutOfRangeException.
                folderName = fileRelPath.Substring(0, fileRelPath.LastIndexOf("\\"));
                // Copied to a local because C# does not allow an out parameter to be used inside a
                // lambda.
                var fldName = folderName;
                var result = Files.Where(f => f.Name == fldName);

                // True only if an entry is named exactly as the folder.
                return result.Count() > 0;
            }
        }

        public Int32 FilesCount()
        {
            lock (oLock)
            {
                // Counts all rows in Files with one query under the lock.
                return Files.Count();
            }
        }


        public void ForEachFiles(Action<Files> action)
        {
            lock (oLock)
            {
                try
                {
                    // Snapshot list under the lock; FileCacheForEachBreakException from the action
                    // stops the loop early without error.
                    Files.ToList().ForEach(action);
                }
                catch (FileCacheForEachBreakException)
                { }
            }
        }

        public ESFiles GetFileByIndex(Int32 index)
        {
            lock (oLock)
            {
                // Loads the whole table and indexes it in the order the database returns, with no
                // OrderBy, unlike RemoveFileByIndex, which orders by Id; returns null past the
                // end, and a negative index throws from the list indexer.
                var result = Files.ToList();
                if (result.Count <= index) return null;
                return result[index];
            }
        }

        public void UpdateFile(Files file, Action<Files> action)
        {
            lock (oLock)
            {
                try
                {
                    // Same lookup as the other update methods: a detached object is replaced by
                    // the tracked row with the same Id, or the ArgumentException is thrown when
                    // there is none.
                    var dbEntityEntry = Entry(file);
                    if (dbEntityEntry != null && dbEntityEntry.State == System.Data.Entity.EntityState.Detached)
                    {
                        dbEntityEntry = file.Id > 0 ? Entry(Files.Where(f => f.Id == file.Id).SingleOrDefault()) : null;
                    }
                    if (dbEntityEntry != null)
                    {
                        action(dbEntityEntry.Entity);
                        dbEntityEntry.State = System.Data.Entity.EntityState.Modified;
                        SaveChanges();
                    }
                    else
                    {
                        throw new ArgumentException("File do not belong this DbContext!", "file");
                    }
                }
                catch (OptimisticConcurrencyException ex)
                {
                    // The conflict is logged and swallowed, so the caller returns normally.
                    Logger.LogW("!!!!! UpdateFile WARNING - <OptimisticConcurrencyException>: {0}", ex.Message);
                    Logger.LogW("!!!!! UpdateFile WARNING - File info: {0}, ServerSize: {1}, Local Size: {2}, ServerLMT: {3}, ServerCT: {4}, LocalLMT: {5}", 
                        file.Name, file.ServerSize, file.LocalSize, DateTimeUtil.DateTimeFromUnixTimestamp(file.ServerLMT), 
                        DateTimeUtil.DateTimeFromUnixTimestamp(file.ServerCreationTime), file.LocalLMT);
                }
            }
        }
        #endregion

        public static void CreateDatabaseIfNotExist(string dbFileName)
        {
            // An existing file is left as it is, so this only seeds a fresh database.
            if (!File.Exists(dbFileName))
            {
                // The resource name is this namespace plus ".Db." plus the file name, e.g.
                // "C:\data\cache.db" gives "DorviVio.Windows.LocalStore.Db.cache.db"; the file
                // name must match an embedded resource.
                string fileResId = typeof(FileCacheDbContext).Namespace + ".Db." + Path.GetFileName(dbFileName);
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                using (var stream = asm.GetManifestResourceStream(fileResId))
                {
                    var dbFileStream = new FileStream(dbFileName, FileMode.Create, FileAccess.Write);
                    try
                    {
                        // Copies the embedded template into the new file; the finally block closes
                        // the file even if the copy throws.
                        stream.CopyTo(dbFileStream);
                    }
                    finally
                    {
                        dbFileStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Created in the constructor with this context; the schema checks pass it exceptions so it
        /// can add missing tables and columns.
        /// </summary>
        internal FilesCacheDbFixHelper _dbFixHelper;

        /// <summary>
        /// contextOwnsConnection true means disposing the context disposes the connection too.
        /// </summary>
        public FileCacheDbContext(System.Data.Common.DbConnection dbConnection) : base(dbConnection, contextOwnsConnection: true)
        {
            _dbFixHelper = new FilesCacheDbFixHelper(this);
        }

        public void Reload()
        {
            // Pending changes are saved first, because the connection is closed and reopened right
            // after.
            SaveChanges();
            Database.Connection.Close();
            Database.Connection.Open();
        }

        public virtual bool CheckUpgradeDb()
        {
            // The checks are stored in separate variables before combining, so all three run even
            // if an earlier one fails; the result is true only when every final probe succeeds.
            var okrf = CheckCreateRestrictedFolders();
            var okf = CheckCreateColumnsInFiles();
            var okfp = CheckCreateColumnsInFilesInProgress();

            return okrf && okf && okfp;
        }

        public bool HasUnsavedChanges()
        {
            lock (oLock)
            {
                // True when any tracked entity is Added, Modified or Deleted, meaning a
                // SaveChanges would write something.
                var changedEntries = ChangeTracker.Entries().Any(e => e.State == System.Data.Entity.EntityState.Added || e.State == System.Data.Entity.EntityState.Modified || e.State == System.Data.Entity.EntityState.Deleted);
                return changedEntries;
            }
        }

        public bool Validate()
        {
            lock (oLock)
            {
                // Runs one query against Files; a database or mapping error propagates to the
                // caller, otherwise the result is true.
                Files.FirstOrDefault();
                return true;
            }
        }

        /// <summary>
        /// Resolved from the base class, so every subclass sends messages with the token
        /// "FileCacheDbContext"; recipients must register with that token to receive them.
        /// </summary>
        protected string _TAG = typeof(FileCacheDbContext).Name;

        #region DbSets
        /// <summary>
        /// Settable only from outside; when null, SaveChanges still saves but sends no messages.
        /// </summary>
        public IMessenger Messenger { private get; set; }

        public DbSet<Files> Files { get; set; }
        public DbSet<FilesInProgress> FilesInProgress { get; set; }
        public DbSet<RestrictedFolder> RestrictedFolders { get; set; }
        #endregion

        #region Messaging
        /// <summary>
        /// Overrides SaveChanges so every save, including the internal ones in the helpers above,
        /// sends change messages.
        /// </summary>
        public override int SaveChanges()
        {
            // Changes are collected before saving, because a successful save resets entity states
            // to Unchanged and they could no longer be found.
            var changedEntries = GetChangedEntries();

            Int32 saveResult = 0;
            // Allows at most three attempts: the counter goes from 3 to 2, 1 and 0, and the loop
            // stops at 0 even if the last attempt also conflicted.
            var retryCount = 3;
            bool retry;

            do
            {
                retryCount--;
                retry = false;
                try
                {
                    // The lock is taken here as well, so saves reached outside the locked helpers,
                    // such as from Reload or ExecuteSql, are serialized too.
                    lock (oLock)
                    {
                        saveResult = base.SaveChanges();
                    }
                }
                catch (DbUpdateConcurrencyException dbUpdateConcurrencyException)
                {
                    Logger.Error(String.Join("; ", dbUpdateConcurrencyException.Entries.Select(e => e.Entity)));
                    Logger.Error(dbUpdateConcurrencyException);
                    // On a conflict the affected entities are refreshed with ClientWins, keeping
                    // local values while taking the stored values as originals, and the save is
                    // tried again.
                    retry = true;

                    ((IObjectContextAdapter)this).ObjectContext.Refresh(System.Data.Entity.Core.Objects.RefreshMode.ClientWins, dbUpdateConcurrencyException.Entries.Select(e => e.Entity));
                }

            } while (retryCount > 0 && retry);

            // Messages go out for the entries found before the save, even when all three attempts
            // conflicted; an exception other than a concurrency conflict leaves this method before
            // any message is sent.
            SendDbItemMessages(changedEntries);



            // Returns 0 when every attempt conflicted.
            return saveResult;
        }

        
        private List<KeyValuePair<object, DbItemChange>> GetChangedEntries()
        {
            var changedEntries = new List<KeyValuePair<object, DbItemChange>>();

            try
            {
                // DetectChanges is needed because entities edited through property setters, as in
                // the rename methods, are marked Modified only once changes are detected.
                ChangeTracker.DetectChanges();

                ChangeTracker.Entries().ToList().ForEach(entry =>
                {
                    // Added maps to Added, Deleted to Deleted, and any other state to Modified;
                    // Unchanged and Detached entries are then filtered out.
                    var changeType = entry.State == System.Data.Entity.EntityState.Added ? DbItemChange.Added :
                        (entry.State == System.Data.Entity.EntityState.Deleted ? DbItemChange.Deleted : DbItemChange.Modified);

                    if (entry.State != System.Data.Entity.EntityState.Unchanged && entry.State != System.Data.Entity.EntityState.Detached)
                    {
                        changedEntries.Add(new KeyValuePair<Object, DbItemChange>(entry.Entity, changeType));
                    }
                });
            }
            catch (Exception ex)
            {
                // A failure here is only logged; the entries collected so far are still returned
                // and the save goes ahead.
                Logger.Error(ex);
            }

            return changedEntries;
        }

        public static String GetSeparatorForLink(String link)
        {
            // UNC paths such as "\\server\share" and drive paths such as "C:\dir" get a backslash;
            // anything else, such as "/sites/a", gets a forward slash.
            if(!link.StartsWith(@"\\") && !localDriveRegex.IsMatch(link))
            {
                return @"/";
            }
            else
            {
                return @"\";
            }
        }

        /// <summary>
        /// Matches one word character, a colon and a backslash at the start of the text, as in
        /// "C:\".
        /// </summary>
        static Regex localDriveRegex = new Regex(@"^\w:\\", RegexOptions.IgnoreCase);

        private void SendDbItemMessages(List<KeyValuePair<Object, DbItemChange>> changedEntries)
        {
            try
            {
                // The key type is object, so SendDbItemMessage is called with TItem as object and
                // takes its reflection branch; an exception stops the loop, so later entries get
                // no message, and it is then logged here.
                changedEntries.ForEach(entry => SendDbItemMessage(entry.Key, entry.Value));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public void SendDbItemMessage<TItem>(TItem item, DbItemChange change)
        {
            try
            {
                if (Messenger != null)
                {
                    // With TItem as object, the message type is built from the runtime type, e.g.
                    // DbItemMessage<Files>, so subscribers registered for the concrete message
                    // type receive it.
                    if (typeof(TItem).Equals(typeof(Object)))
                    {
                        var itemType = item.GetType();
                        var genericMessageType = typeof(DbItemMessage<>).MakeGenericType(new Type[] { itemType });
                        var msgObject = Activator.CreateInstance(genericMessageType, new object[] { item, change });

                        // Picks the messenger's only public Send taking two parameters, the
                        // message and the token, and closes it over the built message type; Single
                        // throws unless there is exactly one such overload.
                        var sendMethodInfo = Messenger.GetType().GetMethods()
                            .Single(m => m.Name == "Send" && m.GetParameters().Length == 2);
                        var genericSendMehtodInfo = sendMethodInfo.MakeGenericMethod(new Type[] { genericMessageType });
                        genericSendMehtodInfo.Invoke(Messenger, new object[] { msgObject, _TAG });

                    }
                    else
                    {
                        // Compile-time path, used when the caller already passes a concrete item
                        // type.
                        Messenger.Send<DbItemMessage<TItem>>(new DbItemMessage<TItem>(item, change), _TAG);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped with the change kind and the item's text.
                throw new Exception(String.Format("Change: {0}, Item: {1}", change, item.ToString()), ex);

            }
        }
        #endregion

        #region execute SQL
        public void ExecuteSql(string sqlStmt)
        {
            // Runs the statement directly against the database, outside the lock and the change
            // tracker; the SaveChanges after it also writes any pending tracked changes and sends
            // their messages.
            Database.ExecuteSqlCommand(sqlStmt);
            SaveChanges();
        }

        public System.Data.Entity.Infrastructure.DbRawSqlQuery<TElement> ExecuteQuery<TElement>(string sql, params object[] parameters)
        {
            // The returned query runs only when enumerated; the parameters are passed through to
            // the SQL command.
            return Database.SqlQuery<TElement>(sql, parameters);
        }
        #endregion

        #region DB schema check
        /// <summary>
        /// Checks if the Database and version is of the latest, if not upgrade it
        /// </summary>
        private bool CheckCreateRestrictedFolders()
        {
            try
            {
                // Counting rows fails when the table is missing; a NullReferenceException is only
                // logged, and any other error goes to the fix helper together with the CREATE
                // TABLE statement.
                var cnt = RestrictedFolders.Count();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                    var _tableName = "RestrictedFolders";
                    var _tableScheme = "CREATE TABLE RestrictedFolders ([Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL, FolderUrl ntext NOT NULL, LastSyncTime datetime NOT NULL)";
                    
                    _dbFixHelper.CheckExceptionForNoTableErrorAndFix(ex, _tableName, _tableScheme);
            }


            try
            {
                // Second probe: loading a row selects every mapped column, so a missing
                // LastEventId column throws here, and the ALTER statement adds it as a nullable
                // int.
                var cnt = RestrictedFolders.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                    var _tableName = "RestrictedFolders";
                    var _columnName = "LastEventId";
                    var _updateScheme = "ALTER TABLE RestrictedFolders ADD COLUMN " + "LastEventId" + " int";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
            {
                // Final probe after the repairs; true if the table can now be read, false with the
                // error logged otherwise.
                var cnt2 = RestrictedFolders.FirstOrDefault();   // Just for DB Upgrade test
                return (true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return (false);
            }
        }

        private bool CheckCreateColumnsInFiles()
        {
            try
            {
                // Each block probes Files and hands the exception, table, column and ALTER
                // statement to the fix helper; the blocks run in sequence, so after one column is
                // added the next probe can bring up the next missing one.
                var cnt = Files.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                    var _tableName = "Files";
                    var _columnName = "LastActionAttempt";
                    // Existing rows get 2000-01-01 through the DEFAULT, since a NOT NULL column
                    // added to a table that already has rows needs a default value.
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "LastActionAttempt" + " datetime NOT NULL DEFAULT '2000-01-01'";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
           {
             var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                    var _tableName = "Files";
                    var _columnName = "ServerCreationTime";
                    // Existing rows get -1 through the DEFAULT.
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "ServerCreationTime" + " bigint NOT NULL DEFAULT '-1'";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
           }

           try
           {
             var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                var _tableName = "Files";
                var _columnName = "FileAction";
                var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "FileAction" + " int NOT NULL DEFAULT 0";

                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
           {
             var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
             var _tableName = "Files";
                    var _columnName = "MD5Hash";
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "MD5Hash" + " text";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
        }

           try
           {
             var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
             var _tableName = "Files";
                    var _columnName = "CheckedOutLock";
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "CheckedOutLock" + " int NOT NULL DEFAULT 0";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
                }

           try
           {
             var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
             var _tableName = "Files";
                    var _columnName = "CheckedOutBy";
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "CheckedOutBy" + " text";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
                    }

           try
           {
                 var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
                 Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                    var _tableName = "Files";
                    var _columnName = "CheckedOutByOpen";
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "CheckedOutByOpen" + " int NOT NULL DEFAULT 0";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
           }

           try
           {
             var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                    var _tableName = "Files";
                    var _columnName = "FileActivityAction";
                    // Existing rows get -1 here, while FileAction, CheckedOutLock and
                    // CheckedOutByOpen default to 0.
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "FileActivityAction" + " int NOT NULL DEFAULT -1";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);

                }

           try
           {
             var cnt = Files.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                    var _tableName = "Files";
                    var _columnName = "ErrorMessage";
                    var _updateScheme = "ALTER TABLE Files ADD COLUMN " + "ErrorMessage" + " text";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
            {
                // Final probe; false with the error logged if Files still cannot be read.
                var cnt2 = Files.FirstOrDefault();
                return (true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return (false);
            }
        }

        private bool CheckCreateColumnsInFilesInProgress()
        {
            try
            {
                // Same sequence of probes and column additions as for Files, applied to
                // FilesInProgress with the same defaults.
                var cnt = FilesInProgress.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                    var _tableName = "FilesInProgress";
                    var _columnName = "LastActionAttempt";
                    var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "LastActionAttempt" + " datetime NOT NULL DEFAULT '2000-01-01'";

                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
           {
             var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                    var _tableName = "FilesInProgress";
                    var _columnName = "ServerCreationTime";
                    var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "ServerCreationTime" + " bigint NOT NULL DEFAULT '-1'";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
           }

            try
           {
             var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                var _tableName = "FilesInProgress";
                var _columnName = "FileAction";
                var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "FileAction" + " int NOT NULL DEFAULT 0";

                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
           {
             var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
              var _tableName = "FilesInProgress";
                    var _columnName = "MD5Hash";
                    var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "MD5Hash" + " text";
                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
           }

           try
           {
             var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
             var _tableName = "FilesInProgress";
                    var _columnName = "CheckedOutLock";
                    var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "CheckedOutLock" + " int NOT NULL DEFAULT 0";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);           
                }

           try
           {
             var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                var _tableName = "FilesInProgress";
                var _columnName = "CheckedOutBy";
                var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "CheckedOutBy" + " text";

                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
                }

           try
           {
                 var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
                 Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                var _tableName = "FilesInProgress";
                    var _columnName = "CheckedOutByOpen";
                    var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "CheckedOutByOpen" + " int NOT NULL DEFAULT 0";

                    _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
           }

           try
           {
             var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                var _tableName = "FilesInProgress";
                var _columnName = "FileActivityAction";
                var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "FileActivityAction" + " int NOT NULL DEFAULT -1";

                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
           {
             var cnt = FilesInProgress.FirstOrDefault();
           }
           catch (NullReferenceException ex)
           {
             Logger.LogE(ex.Message);
           }
           catch (Exception ex)
           {
                var _tableName = "FilesInProgress";
                var _columnName = "ErrorMessage";
                var _updateScheme = "ALTER TABLE FilesInProgress ADD COLUMN " + "ErrorMessage" + " text";

                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, _tableName, _columnName, _updateScheme);
            }

            try
            {
                // Final probe; false with the error logged if FilesInProgress still cannot be
                // read.
                var cnt2 = FilesInProgress.FirstOrDefault();
                return (true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return (false);
            }
        }


        #endregion
    }
}
