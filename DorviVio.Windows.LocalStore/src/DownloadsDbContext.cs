/*
 * Keeps sync bookkeeping in a local relational database through Entity Framework: per-folder sync
 * settings, server change events, file conflicts, per-URL sync options, opened files and a file
 * sync history. CheckUpgradeDb probes each table, creates a missing table from the SQL constants
 * and adds missing columns with ALTER TABLE, so database files made with fewer columns still match
 * the entity classes. The other methods are helpers over the six DbSets; most match rows by URL or
 * name, often ignoring case and allowing a trailing separator, and the upserts copy chosen fields
 * onto the tracked row. The add, remove, find and update methods take oLock, and many take a
 * doCommit flag so a caller can batch several changes into one SaveChanges.
 */
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Queries against a table fail until CheckUpgradeDb has created that table, so the checks are
    /// expected to have run on a database file before the DbSets below are used.
    /// </summary>
    [DbContextFilename("downloads.syncstate")]
    public class DownloadsDbContext : FileCacheDbContext
    {
        /// <summary>
        /// Retention window for RemoveOldServerEvents. Events older than the caller's last sync
        /// time minus this span are deleted. It is static, so every instance shares it.
        /// </summary>
        private static TimeSpan sKeepInterval = TimeSpan.FromDays(10);
        /// <summary>
        /// Per-instance lock taken by the data methods, directly or through the overload they
        /// delegate to, so calls on one context run one at a time. C# locks are re-entrant, so a
        /// locked method that calls another locked method on the same thread does not block itself;
        /// AddFolderSettings calling FindOneFolderSettingsByUrl is one case. It does not coordinate
        /// separate DownloadsDbContext instances.
        /// </summary>
        private object oLock = new object();

        /// <summary>
        /// Class name used as the log tag for this context; the constructor copies it into _TAG.
        /// </summary>
        public static readonly String TAG = typeof(DownloadsDbContext).Name;

        /**********************************************
         * Start of Data Definition Script            *
         **********************************************/
        private const string   TABLE_SO = "CREATE TABLE SyncOptions (\n" +
                                             "[Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL, \n" +
                                             "FileUrl ntext NOT NULL, \n" +
                                             "IsFolder bit NOT NULL DEFAULT 0, \n" +
                                             "IsSynced bit NOT NULL DEFAULT 0 \n" +
                                           "); \n";
        /// <summary>
        /// The index scripts are kept apart from the table script for two reasons. They can be
        /// appended to a new CREATE TABLE, and each can also be created alone on an existing table
        /// through CheckCreateIndex.
        /// </summary>
        private const string IX_SO_FileUrl = "CREATE INDEX \"main\".\"IX_SO_FileUrl\" ON \"SyncOptions\" (\"FileUrl\" ASC);\n";
        private const string IX_SO_IsFolder = "CREATE INDEX \"main\".\"IX_SO_IsFolder\" ON \"SyncOptions\" (\"IsFolder\" DESC);\n";
        private const string IX_SO_IsSynced = "CREATE INDEX \"main\".\"IX_SO_IsSynced\" ON \"SyncOptions\" (\"IsSynced\" DESC);\n";

        /// <summary>
        /// FoldersSettings starts with only FolderUrl and LastSyncTime. IsForceSync, IsNotFound and
        /// LastEventId are added afterwards by the column probes in CheckCreateFolderSettings.
        /// </summary>
        private const string   TABLE_FS = "CREATE TABLE FoldersSettings (\n" +
                                             "[Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL, \n" +
                                             "FolderUrl ntext NOT NULL, \n" +
                                             "LastSyncTime datetime NOT NULL \n" +
                                           "); \n";
        private const string IX_FS_FolderUrl = "CREATE INDEX \"main\".\"IX_FS_FolderUrl\" ON \"FoldersSettings\" (\"FolderUrl\" ASC);\n";
        /// <summary>
        /// This index is on a column that TABLE_FS does not define, so it is never appended to the
        /// table script. CheckCreateFolderSettings creates it once a read shows the column exists,
        /// or sends it along with the ALTER that adds the column.
        /// </summary>
        private const string IX_FS_IsForceSync = "CREATE INDEX \"main\".\"IX_FS_IsForceSync\" ON \"FoldersSettings\" (\"IsForceSync\" DESC);\n";

        /// <summary>
        /// Only the base OpenedFiles columns are created here. RelPath, WasCheckedOut,
        /// LastModified, Size, ProcessId and IsFileLocked come from the column probes in
        /// CheckCreateOpenedFiles.
        /// </summary>
        private const string   TABLE_OF = "CREATE TABLE OpenedFiles (\n" +
                                             "[Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL, \n" +
                                             "FileUrl ntext NOT NULL, \n" +
                                             "StorageId integer NOT NULL DEFAULT 0, \n" +
                                             "Window integer NOT NULL DEFAULT 0\n" +
                                           "); \n";
        private const string IX_OF_FileUrl = "CREATE INDEX \"main\".\"IX_OF_FileUrl\" ON \"OpenedFiles\" (\"FileUrl\" ASC);\n";

        /// <summary>
        /// The complete FileSyncHistory schema in one statement; no column probes follow for this
        /// table. LocalPath, the times and the text details are nullable.
        /// </summary>
        private const string   TABLE_FSH = "CREATE TABLE FileSyncHistory (\n" +
                                             "[Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL, \n" +
                                             "Title ntext NOT NULL DEFAULT '', \n" +
                                             "FullPath ntext NOT NULL DEFAULT '', \n" +
                                             "LocalPath ntext, \n" +
                                             "IsFolder bit NOT NULL DEFAULT 0, \n" +
                                             "Action ntext NOT NULL, \n" +
                                             "ActionDescription ntext, \n" +
                                             "Status ntext NOT NULL, \n" +
                                             "ParametersType ntext, \n" +
                                             "ParametersSerialized ntext, \n" +
                                             "StartTime datetime, \n" +
                                             "EndTime datetime, \n" +
                                             "TaskType ntext, \n" +
                                             "ErrorMessage ntext, \n" +
                                             "IsSync bit NOT NULL DEFAULT 0, \n" +
                                             "IsFSW bit NOT NULL DEFAULT 0, \n" +
                                             "IsCancellable bit NOT NULL DEFAULT 0\n" +
                                           ");\n";
        /// <summary>
        /// These FileSyncHistory indexes are applied only through CheckCreateIndex in
        /// CheckCreateFileSyncHistory, never as part of TABLE_FSH.
        /// </summary>
        private const string IX_FSH_Status = "CREATE INDEX \"main\".\"IX_FSH_Status\" ON \"FileSyncHistory\" (\"Status\" ASC);\n";
        private const string IX_FSH_StartTime = "CREATE INDEX \"main\".\"IX_FSH_StartTime\" ON \"FileSyncHistory\" (\"StartTime\" ASC);\n";
        private const string IX_FSH_IsSync = "CREATE INDEX \"main\".\"IX_FSH_IsSync\" ON \"FileSyncHistory\" (\"IsSync\" DESC);\n";
        private const string IX_FSH_IsFSW = "CREATE INDEX \"main\".\"IX_FSH_IsFSW\" ON \"FileSyncHistory\" (\"IsFSW\" DESC);\n";
        private const string IX_FSH_IsCancellable = "CREATE INDEX \"main\".\"IX_FSH_IsCancellable\" ON \"FileSyncHistory\" (\"IsCancellable\" DESC);\n";
        /**********************************************
         * End of Data Definition Script              *
         **********************************************/

        public DownloadsDbContext(DbConnection dbConnection) :
            base(dbConnection)
        {
            _TAG = TAG;
        }

        /// <summary>
        /// Runs the base checks and then the six table checks. Each check is its own statement, so
        /// every check runs even when an earlier one returns false. Each table check returns true
        /// only when its final read of the table succeeds.
        /// </summary>
        public override bool CheckUpgradeDb()
        {
            bool ret = base.CheckUpgradeDb();
            bool ret_OpenedFiles = CheckCreateOpenedFiles();
            bool ret_FolderSettings = CheckCreateFolderSettings();
            bool ret_ServerEvents = CheckCreateServerEvents();
            bool ret_Conflicts = CheckCreateConflicts();
            bool ret_SyncOptions = CheckCreateSyncOptions();
            bool ret_FileSyncHistory = CheckCreateFileSyncHistory();

            // The non-short-circuit & gives true only when the base check and all six table checks
            // returned true.
            return ret & ret_FolderSettings & ret_ServerEvents & ret_Conflicts & ret_SyncOptions & ret_OpenedFiles & ret_FileSyncHistory;
        }

        public DbSet<FolderSettings> FoldersSettings { get; set; }

        public DbSet<ServerChangeEvent> ServerEvents { get; set; }

        public DbSet<FilesConflict> Conflicts { get; set; }

        public DbSet<SyncOptions> SyncOptions { get; set; }

        public DbSet<OpenedFile> OpenedFiles { get; set; }

        public DbSet<FileSyncRecord> FileSyncHistory { get; set; }

        public void AddFolderSettings(FolderSettings folder)
        {
            AddFolderSettings(folder, true);
        }

        /// <summary>
        /// Inserts folder when no row matches its URL. Otherwise it copies LastEventId,
        /// LastSyncTime and IsForceSync onto the tracked row, and the passed object itself is not
        /// tracked. The row's FolderUrl and IsNotFound keep their stored values. Matching ignores
        /// case and also accepts a stored URL with a trailing separator. With doCommit false, the
        /// insert or update waits in the context for a later SaveChanges.
        /// </summary>
        public void AddFolderSettings(FolderSettings folder, bool doCommit)
        {
            lock (oLock)
            {
                FolderSettings folderDb = FindOneFolderSettingsByUrl(folder.FolderUrl);
                if (folderDb == null)
                {
                    // Second lookup with the separator appended. Because this string already ends
                    // with the separator, FindOneFolderSettingsByUrl makes no further retry of its
                    // own.
                    folderDb = FindOneFolderSettingsByUrl(folder.FolderUrl + GetSeparatorForLink(folder.FolderUrl));
                }
                if (folderDb == null)
                {
                    FoldersSettings.Add(folder);
                }
                else
                {
                    folderDb.LastEventId = folder.LastEventId;
                    folderDb.LastSyncTime = folder.LastSyncTime;
                    folderDb.IsForceSync = folder.IsForceSync;
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public void RemoveFolderSettings(string folderUrl)
        {
            RemoveFolderSettings(folderUrl, true);
        }

        /// <summary>
        /// Deletes every row whose URL equals folderUrl, ignoring case. Only when none matches does
        /// it delete rows equal to folderUrl plus the separator. Descendant rows are not touched;
        /// RemoveFolderSettingsStartsWith removes those.
        /// </summary>
        public void RemoveFolderSettings(string folderUrl, bool doCommit)
        {
            lock (oLock)
            {
                // The argument is lowered once, outside the lambda, and compared with the lowered
                // column inside the translated query. This makes the match case-insensitive
                // whatever casing the row was stored with.
                string _folderUrl = folderUrl.ToLower();
                var fs = FoldersSettings.Where(f => f.FolderUrl.ToLower() == _folderUrl);
                if (fs.Count() == 0)
                {
                    string separator = GetSeparatorForLink(folderUrl);
                    // A URL that already ends with the separator gets no second try, since
                    // appending another would never match.
                    if (!_folderUrl.EndsWith(separator))
                    {
                        _folderUrl += separator;
                        fs = FoldersSettings.Where(f => f.FolderUrl.ToLower() == _folderUrl);
                    }
                }
                foreach (var folder in fs)
                {
                    FoldersSettings.Remove(folder);
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public void RemoveAllFolderSettings()
        {
            RemoveAllFolderSettings(true);
        }

        /// <summary>
        /// Marks every row for deletion. Nothing is deleted in the database until SaveChanges,
        /// which is skipped when doCommit is false.
        /// </summary>
        public void RemoveAllFolderSettings(bool doCommit)
        {
            lock (oLock)
            {
                var fs = (from f in FoldersSettings select f);
                foreach (var folder in fs)
                {
                    FoldersSettings.Remove(folder);
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public void RemoveFolderSettingsStartsWith(string startsWith)
        {
            RemoveFolderSettingsStartsWith(startsWith, true);
        }

        /// <summary>
        /// Deletes the descendants of a folder. The separator is appended before matching, so a
        /// prefix of docs matches docs followed by the separator and a name. It does not match a
        /// sibling such as docs2, nor the folder's own row stored without a trailing separator. A
        /// row stored with the trailing separator does match.
        /// </summary>
        public void RemoveFolderSettingsStartsWith(string startsWith, bool doCommit)
        {
            lock (oLock)
            {
                string separator = GetSeparatorForLink(startsWith);
                string _startsWith = startsWith.ToLower();
                if (!_startsWith.EndsWith(separator))
                {
                    _startsWith += separator;
                }

                var fsForDel = FoldersSettings.Where(f => f.FolderUrl.ToLower().StartsWith(_startsWith));
                foreach (var folder in fsForDel)
                {
                    FoldersSettings.Remove(folder);
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Uses the same two-step match as FindOneFolderSettingsByUrl, exact URL first and then URL
        /// plus separator, and returns only whether a row was found.
        /// </summary>
        public bool ExistsFolderSettings(string folderUrl)
        {
            lock (oLock)
            {
                string _folderUrl = folderUrl.ToLower();
                var fs = FoldersSettings.Where(f => f.FolderUrl.ToLower() == _folderUrl);
                if (fs.Count() == 0)
                {
                    string separator = GetSeparatorForLink(folderUrl);
                    if (!_folderUrl.EndsWith(separator))
                    {
                        _folderUrl += separator;
                        fs = FoldersSettings.Where(f => f.FolderUrl.ToLower() == _folderUrl);
                    }
                }
                return fs.Count() > 0;
            }
        }

        /// <summary>
        /// Returns the first row whose URL equals folderUrl, ignoring case. The form with a
        /// trailing separator is tried only when the plain form finds nothing, and the result is
        /// null when neither matches. Count and then First issue two queries. The returned row is
        /// tracked, so edits to it are written by the next SaveChanges.
        /// </summary>
        public FolderSettings FindOneFolderSettingsByUrl(string folderUrl)
        {
            lock (oLock)
            {
                string _folderUrl = folderUrl.ToLower();
                var fs = FoldersSettings.Where(f => f.FolderUrl.ToLower() == _folderUrl);
                if (fs.Count() == 0)
                {
                    string separator = GetSeparatorForLink(folderUrl);
                    if (!_folderUrl.EndsWith(separator))
                    {
                        _folderUrl += separator;
                        fs = FoldersSettings.Where(f => f.FolderUrl.ToLower() == _folderUrl);
                    }
                }
                return fs.Count() > 0 ? fs.First() : null;
            }
        }

        /// <summary>
        /// The predicate runs inside the database query, so it must be an expression that Entity
        /// Framework can translate. The list is materialized while the lock is held.
        /// </summary>
        public List<FolderSettings> FindAllFolderSettings(Expression<Func<FolderSettings, bool>> predicate)
        {
            lock (oLock)
            {
                var filesFound = FoldersSettings.Where(predicate);

                return filesFound.ToList();
            }
        }

        /// <summary>
        /// Returns only descendants. The separator is appended to the prefix, so siblings that
        /// merely share the prefix, and the folder's own row without a trailing separator, are left
        /// out.
        /// </summary>
        public List<FolderSettings> FindAllFolderSettingsStartsWith(string startsWith)
        {
            lock (oLock)
            {
                string separator = GetSeparatorForLink(startsWith);
                string _startsWith = startsWith.ToLower();
                if (!_startsWith.EndsWith(separator))
                {
                    _startsWith += separator;
                }

                var fsFound = FoldersSettings.Where(fs => fs.FolderUrl.ToLower().StartsWith(_startsWith));

                return fsFound.ToList();
            }
        }

        public List<FolderSettings> RenameAllFoldersSettings(string oldUrl, string newUrl) => RenameAllFoldersSettings(oldUrl, newUrl, null);

        /// <summary>
        /// Rewrites FolderUrl for the folder's own row and for each stored descendant, then runs
        /// action on each. The first oldUrl.Length characters are replaced with newUrl. For
        /// example, with oldUrl Root/A, newUrl Root/B and a stored root/a/x, the result is
        /// Root/B/x. Matching ignores case but the cut is made by length, so lowering is assumed to
        /// keep the length. Nothing is saved here; the caller must commit.
        /// </summary>
        public List<FolderSettings> RenameAllFoldersSettings(string oldUrl, string newUrl, Action<FolderSettings> action)
        {
            lock (oLock)
            {
                string sep = GetSeparatorForLink(oldUrl);
                string _oldUrl = oldUrl.ToLower();
                string _oldUrlWithSep = _oldUrl + sep;
                var fsFound = FoldersSettings.Where(f => f.FolderUrl.ToLower() == _oldUrl || f.FolderUrl.ToLower().StartsWith(_oldUrlWithSep));

                foreach (var folder in fsFound)
                {
                    folder.FolderUrl = newUrl + folder.FolderUrl.Substring(oldUrl.Length);
                    if (action != null)
                    {
                        action(folder);
                    }
                }

                // ToList runs the query again. Nothing has been saved, so the database still holds
                // the old URLs and matches the same rows, and Entity Framework returns the tracked
                // objects that were already renamed.
                return fsFound.ToList();
            }
        }

        /// <summary>
        /// Resets IsNotFound on every row and always saves, unlike the overloads that take
        /// doCommit.
        /// </summary>
        public void ClearAllFolderSettingsNotFound()
        {
            lock (oLock)
            {
                var fs = (from f in FoldersSettings select f);

                foreach (var folder in fs)
                {
                    folder.IsNotFound = false;
                }

                this.SaveChanges();
            }
        }

        /// <summary>
        /// Resets IsNotFound only for descendants under startsWith plus the separator, and always
        /// saves. The folder's own row, if stored without a trailing separator, keeps its flag.
        /// </summary>
        public void ClearAllFolderSettingsNotFoundStartsWith(string startsWith)
        {
            lock (oLock)
            {
                string separator = GetSeparatorForLink(startsWith);
                string _startsWith = startsWith.ToLower();
                if (!_startsWith.EndsWith(separator))
                {
                    _startsWith += separator;
                }
                var fs = FoldersSettings.Where(f => f.FolderUrl.ToLower().StartsWith(_startsWith));
                foreach (var folder in fs)
                {
                    folder.IsNotFound = false;
                }

                this.SaveChanges();
            }
        }

        /// <summary>
        /// Runs action on the entity this context tracks for folderSet and then saves. If folderSet
        /// itself is detached, the tracked row with the same Id is loaded and action runs on that
        /// instance. Edits already made to the detached object are therefore not carried over.
        /// Marking the entry Modified makes the save write every mapped column.
        /// </summary>
        public void UpdateFolderSettings(FolderSettings folderSet, Action<FolderSettings> action)
        {
            lock (oLock)
            {
                try
                {
                    var fileInCache = this.Entry(folderSet);
                    if (fileInCache != null && fileInCache.State == EntityState.Detached)
                    {
                        // An object that was never saved has Id 0 or less, so there is nothing to
                        // load. The ArgumentException below is then thrown.
                        fileInCache = folderSet.Id > 0 ? this.Entry(FoldersSettings.Where(f => f.Id == folderSet.Id).SingleOrDefault())
                                                       : null;
                    }
                    if (fileInCache != null)
                    {
                        action(fileInCache.Entity);
                        fileInCache.State = EntityState.Modified;
                        this.SaveChanges();
                    }
                    else
                    {
                        throw new ArgumentException("File do not belong this DbContext!", "file");
                    }
                }
                catch (System.Data.Entity.Core.OptimisticConcurrencyException ex)
                {
                    // Optimistic concurrency failures are logged as warnings and swallowed, so the
                    // caller does not learn the update was lost. The ArgumentException raised in
                    // the try is not of this type, so it still reaches the caller.
                    GalsaRio.Log.Logger.LogW("!!!!! UpdateFile WARNING - <OptimisticConcurrencyException>: {0}", ex.Message);
                    GalsaRio.Log.Logger.LogW("!!!!! UpdateFile WARNING - Folder info: {0}, LastSyncTime: {1}, LastEventId: {2}", folderSet.FolderUrl, folderSet.LastSyncTime, folderSet.LastEventId);
                }
            }
        }

        /// <summary>
        /// Brings OpenedFiles up to the current schema. The first probe counts rows; if that
        /// throws, the error and the table-plus-index script go to
        /// CheckExceptionForNoTableErrorAndFix. Each later probe reads one entity, which selects
        /// every mapped column, so a missing column makes the read throw. Each of those probes then
        /// hands one ALTER TABLE to CheckExceptionForNoColumnErrorAndFix. NullReferenceException is
        /// only logged and never passed to _dbFixHelper.
        /// </summary>
        private bool CheckCreateOpenedFiles()
        {
            try
            {
                _ = OpenedFiles.Count();
                // This runs only when the count succeeded, which means the table already existed,
                // so older databases get the index here. A table created in the catch below gets
                // the index from the appended script instead.
                _dbFixHelper.CheckCreateIndex("IX_OF_FileUrl", IX_OF_FileUrl);
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "OpenedFiles";
                string tableSchema = TABLE_OF + IX_OF_FileUrl;
                _dbFixHelper.CheckExceptionForNoTableErrorAndFix(ex, tableName, tableSchema);
            }

            try
            {
                // Each probe is a separate attempt tied to one column name. A database missing
                // several columns therefore gets one ALTER attempt per column, in the order
                // written.
                _ = OpenedFiles.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "OpenedFiles";
                string colName = "RelPath";
                string alterSql = "ALTER TABLE OpenedFiles ADD COLUMN RelPath ntext NOT NULL DEFAULT '';";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = OpenedFiles.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "OpenedFiles";
                string colName = "WasCheckedOut";
                string alterSql = "ALTER TABLE OpenedFiles ADD COLUMN WasCheckedOut bit NOT NULL DEFAULT 0;";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = OpenedFiles.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "OpenedFiles";
                string colName = "LastModified";
                // Rows that existed before this column get the fixed default date. A NOT NULL
                // column added to a table that already has rows needs a default value.
                string alterSql = "ALTER TABLE OpenedFiles ADD COLUMN LastModified datetime NOT NULL DEFAULT '2000-01-01';";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = OpenedFiles.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "OpenedFiles";
                string colName = "Size";
                string alterSql = "ALTER TABLE OpenedFiles ADD COLUMN Size bigint NOT NULL DEFAULT 0;";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = OpenedFiles.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "OpenedFiles";
                string colName = "ProcessId";
                string alterSql = "ALTER TABLE OpenedFiles ADD COLUMN ProcessId bigint NOT NULL DEFAULT 0;";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = OpenedFiles.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "OpenedFiles";
                string colName = "IsFileLocked";
                string alterSql = "ALTER TABLE OpenedFiles ADD COLUMN IsFileLocked bit NOT NULL DEFAULT 0;";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = OpenedFiles.FirstOrDefault();
                // Only this final read decides the return value. Column probes that failed earlier
                // but were repaired do not make the check fail.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Uses the same probe sequence for SyncOptions. First come the table and its three
        /// indexes, then the OpenedCount, CheckedOutByOpen and IsJustAddedToSync columns. Each
        /// added column is NOT NULL with default 0, so rows that existed before stay readable.
        /// </summary>
        private bool CheckCreateSyncOptions()
        {
            try
            {
                _ = SyncOptions.Count();
                // Index creation is reached only after the count shows the table exists. A table
                // created in the catch gets all three indexes from the appended scripts.
                _dbFixHelper.CheckCreateIndex("IX_SO_FileUrl", IX_SO_FileUrl);
                _dbFixHelper.CheckCreateIndex("IX_SO_IsFolder", IX_SO_IsFolder);
                _dbFixHelper.CheckCreateIndex("IX_SO_IsSynced", IX_SO_IsSynced);
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "SyncOptions";
                string tableSchema = TABLE_SO + IX_SO_FileUrl + IX_SO_IsFolder + IX_SO_IsSynced;
                _dbFixHelper.CheckExceptionForNoTableErrorAndFix(ex, tableName, tableSchema);
            }

            try
            {
                _ = SyncOptions.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "SyncOptions";
                string colName = "OpenedCount";
                string alterSql = "ALTER TABLE SyncOptions ADD COLUMN OpenedCount int NOT NULL DEFAULT 0;";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = SyncOptions.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "SyncOptions";
                string colName = "CheckedOutByOpen";
                string alterSql = "ALTER TABLE SyncOptions ADD COLUMN CheckedOutByOpen int NOT NULL DEFAULT 0;";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = SyncOptions.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "SyncOptions";
                string colName = "IsJustAddedToSync";
                string alterSql = "ALTER TABLE SyncOptions ADD COLUMN IsJustAddedToSync bit NOT NULL DEFAULT 0;";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                _ = SyncOptions.FirstOrDefault();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Creates FoldersSettings with its URL index when missing, then adds IsForceSync,
        /// IsNotFound and LastEventId when absent. LastEventId is added as a nullable column with
        /// no default, while the two flags default to 0.
        /// </summary>
        private bool CheckCreateFolderSettings()
        {
            try
            {
                _ = FoldersSettings.Count();
                _dbFixHelper.CheckCreateIndex("IX_FS_FolderUrl", IX_FS_FolderUrl);
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "FoldersSettings";
                string tableSchema = TABLE_FS + IX_FS_FolderUrl;
                _dbFixHelper.CheckExceptionForNoTableErrorAndFix(ex, tableName, tableSchema);
            }

            try //Check IsForceSync
            {
                _ = FoldersSettings.FirstOrDefault();
                // The IsForceSync index is created only after a successful read shows the column
                // exists. When the read fails, the same index script is appended to the ALTER that
                // adds the column.
                _dbFixHelper.CheckCreateIndex("IX_FS_IsForceSync", IX_FS_IsForceSync);
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "FoldersSettings";
                string colName = "IsForceSync";
                string alterSql = "ALTER TABLE FoldersSettings ADD COLUMN IsForceSync bit NOT NULL DEFAULT 0; \n" +
                                  IX_FS_IsForceSync;
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check IsNotFound
            {
                _ = FoldersSettings.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "FoldersSettings";
                string colName = "IsNotFound";
                string alterSql = "ALTER TABLE FoldersSettings ADD COLUMN IsNotFound bit NOT NULL DEFAULT 0";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check LastEventId
            {
                _ = FoldersSettings.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "FoldersSettings";
                string colName = "LastEventId";
                string alterSql = "ALTER TABLE FoldersSettings ADD COLUMN LastEventId int";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                // Test FolderSettings table - function excute no error => DB is OK
                var fileFound = FoldersSettings.FirstOrDefault();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Creates Conflicts from an inline script when missing, together with its three indexes.
        /// The script does not contain ConflictType, MD5Hash, CheckedOutLock, CheckedOutBy,
        /// CheckedOutByOpen, FileActivityAction or ErrorMessage. Even a table created just now
        /// therefore goes through those column probes and their ALTER statements.
        /// </summary>
        private bool CheckCreateConflicts()
        {
            try //Check Conflicts.Count() if DB exists
            {
                _ = Conflicts.Count();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string tableSchema = "CREATE TABLE \"Conflicts\" (\n" +
                                              "\"Id\" integer NOT NULL, \n" +
                                              "\"FileName\" ntext NOT NULL, \n" +
                                              "\"FileURL\"  ntext NOT NULL, \n" +
                                              "\"Name\"  ntext NOT NULL, \n" +
                                              "\"OldName\"  ntext NOT NULL, \n" +
                                              "\"ServerLMT\"  bigint NOT NULL, \n" +
                                              "\"LocalLMT\"  datetime NOT NULL, \n" +
                                              "\"ServerSize\"  bigint NOT NULL, \n" +
                                              "\"LocalSize\"  bigint NOT NULL, \n" +
                                              "\"Action\"  integer NOT NULL, \n" +
                                              "\"Status\"  integer NOT NULL, \n" +
                                              "\"Type\"  integer NOT NULL, \n" +
                                              "\"Error\"  bit NOT NULL, \n" +
                                              "\"ErrorAttempts\"  integer NOT NULL, \n" +
                                              "\"EventSource\"  integer NOT NULL, \n" +
                                              "LastActionAttempt datetime NOT NULL DEFAULT '2000-01-01', \n" +
                                              "ServerCreationTime bigint NOT NULL DEFAULT '-1', \n" +
                                              "FileAction int NOT NULL DEFAULT 0, \n" +
                                              "LocalHash ntext, \n" +
                                              "RemoteHash ntext, \n" +
                                              "PRIMARY KEY (\"Id\" ASC) \n" +
                                             "); \n" +
                                             "CREATE INDEX \"main\".\"IXC_FileURL\" ON \"Conflicts\" (\"FileURL\" ASC);\n" +
                                             "CREATE INDEX \"main\".\"IXC_Name\" ON \"Conflicts\" (\"Name\" ASC);\n" +
                                             "CREATE INDEX \"main\".\"IXC_OldName\" ON \"Conflicts\" (\"OldName\" ASC);";
                _dbFixHelper.CheckExceptionForNoTableErrorAndFix(ex, tableName, tableSchema);
            }

            try //Check Conflicts.ConflictType
            {
                _ = Conflicts.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string colName = "ConflictType";
                // Rows that existed before this column receive ConflictType 1; FileActivityAction
                // below defaults to -1 in the same way. These literals are what such older rows
                // hold afterwards.
                string alterSql = "ALTER TABLE Conflicts ADD COLUMN ConflictType int NOT NULL DEFAULT 1";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check Conflicts.MD5Hash
            {
                _ = Conflicts.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string colName = "MD5Hash";
                string alterSql = "ALTER TABLE Conflicts ADD COLUMN MD5Hash text";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check Conflicts.CheckedOutLock
            {
                _ = Conflicts.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string colName = "CheckedOutLock";
                string alterSql = "ALTER TABLE Conflicts ADD COLUMN CheckedOutLock int NOT NULL DEFAULT 0";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check Conflicts.CheckedOutBy
            {
                _ = Conflicts.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string colName = "CheckedOutBy";
                string alterSql = "ALTER TABLE Conflicts ADD COLUMN CheckedOutBy text";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check Conflicts.CheckedOutByOpen
            {
                _ = Conflicts.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string colName = "CheckedOutByOpen";
                string alterSql = "ALTER TABLE Conflicts ADD COLUMN CheckedOutByOpen int NOT NULL DEFAULT 0";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check Conflicts.FileActivityAction
            {
                _ = Conflicts.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string colName = "FileActivityAction";
                string alterSql = "ALTER TABLE Conflicts ADD COLUMN FileActivityAction int NOT NULL DEFAULT -1";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try //Check Conflicts.ErrorMessage
            {
                _ = Conflicts.FirstOrDefault();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "Conflicts";
                string colName = "ErrorMessage";
                string alterSql = "ALTER TABLE Conflicts ADD COLUMN ErrorMessage text";
                _dbFixHelper.CheckExceptionForNoColumnErrorAndFix(ex, tableName, colName, alterSql);
            }

            try
            {
                // Test Conflicts table - function excute no error => DB is OK
                var fileFound = Conflicts.FirstOrDefault();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Creates ServerEvents and its four indexes when the count probe fails. There are no
        /// column probes for this table, so the final read only confirms the table can be queried.
        /// </summary>
        private bool CheckCreateServerEvents()
        {
            try //Check ServerEvents.Count() if DB exists
            {
                _ = ServerEvents.Count();
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "ServerEvents";
                string tableSchema = "CREATE TABLE ServerEvents (\n" +
                                              "[Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL, \n" +
                                              "EventId integer NOT NULL, \n" +
                                              "EventTime datetime NOT NULL, \n" +
                                              "EventAction integer NOT NULL, \n" +
                                              "EventActionName ntext, \n" +
                                              "Name ntext NOT NULL, \n" +
                                              "OldName ntext, \n" +
                                              "ServerUrl ntext NOT NULL, \n" +
                                              "ServerModifyTime datetime NOT NULL, \n" +
                                              "ServerCreateTime datetime NOT NULL, \n" +
                                              "LocalModifyTime datetime NOT NULL, \n" +
                                              "ServerSize integer NOT NULL, \n" +
                                              "LocalSize integer NOT NULL \n" +
                                             "); \n" +
                                             "CREATE INDEX \"main\".\"IX_SE_EventId\" ON \"ServerEvents\" (\"EventId\" ASC);\n" +
                                             "CREATE INDEX \"main\".\"IX_SE_ServerUrl\" ON \"ServerEvents\" (\"ServerUrl\" ASC);\n" +
                                             "CREATE INDEX \"main\".\"IX SE_Name\" ON \"ServerEvents\" (\"Name\" ASC);\n" +
                                             "CREATE INDEX \"main\".\"IX_SE_OldName\" ON \"ServerEvents\" (\"OldName\" ASC);";
                _dbFixHelper.CheckExceptionForNoTableErrorAndFix(ex, tableName, tableSchema);
            }

            try
            {
                // Test ServerEvent table - function excute no error => DB is OK
                var fileFound = ServerEvents.FirstOrDefault();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// When FileSyncHistory is missing, it is created from TABLE_FSH alone. Its five indexes
        /// come only from the CheckCreateIndex calls in the first try, which run when the count
        /// succeeds. For a table created here, that happens on a later run of this check.
        /// </summary>
        private bool CheckCreateFileSyncHistory()
        {
            try //Check FileSyncHistory Count() if DB exists
            {
                _ = FileSyncHistory.Count();
                _dbFixHelper.CheckCreateIndex("IX_FSH_Status", IX_FSH_Status);
                _dbFixHelper.CheckCreateIndex("IX_FSH_StartTime", IX_FSH_StartTime);
                _dbFixHelper.CheckCreateIndex("IX_FSH_IsSync", IX_FSH_IsSync);
                _dbFixHelper.CheckCreateIndex("IX_FSH_IsFSW", IX_FSH_IsFSW);
                _dbFixHelper.CheckCreateIndex("IX_FSH_IsCancellable", IX_FSH_IsCancellable);
            }
            catch (NullReferenceException ex)
            {
                Logger.LogE(ex.Message);
            }
            catch (Exception ex)
            {
                string tableName = "FileSyncHistory";
                string tableSchema = TABLE_FSH;
                _dbFixHelper.CheckExceptionForNoTableErrorAndFix(ex, tableName, tableSchema);
            }

            try
            {
                // Test FileSyncHistory table - function excute no error => DB is OK
                var fileFound = FileSyncHistory.FirstOrDefault();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Deletes events for folderName and everything under it whose EventTime is older than
        /// lastSyncTime minus sKeepInterval. For example, a lastSyncTime of day 20 at noon gives a
        /// cutoff of day 10 at noon. An event from day 9 is removed and one from day 11 is kept.
        /// Any exception, including a failed save, is logged as a warning and swallowed.
        /// </summary>
        public void RemoveOldServerEvents(string folderName, DateTime lastSyncTime)
        {
            try
            {
                lock (oLock)
                {
                    // DateTime.MinValue is treated as never synced, and no events are removed.
                    // Skipping it also keeps Subtract from going below DateTime.MinValue, which
                    // would throw.
                    if (lastSyncTime > DateTime.MinValue)
                    {
                        DateTime time = lastSyncTime.Subtract(sKeepInterval);
                        // The backslash after folderName keeps a sibling such as Docs2 from
                        // matching folder Docs, while Docs itself matches through the equality
                        // test.
                        var eventsForDel = ServerEvents.Where(e => (e.Name == folderName || e.Name.StartsWith(folderName + "\\")) && e.EventTime < time);
                        foreach (var @event in eventsForDel)
                        {
                            ServerEvents.Remove(@event);
                        }

                        SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                GalsaRio.Log.Logger.LogW("+++++ Warning: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Uses the same folder-and-children match without the age limit, and saves even when
        /// nothing matched. Exceptions are logged as warnings and swallowed.
        /// </summary>
        public void RemoveServerEvents(string folderName)
        {
            try
            {
                lock (oLock)
                {
                    var eventsForDel = ServerEvents.Where(e => (e.Name == folderName || e.Name.StartsWith(folderName + "\\")));
                    foreach (var @event in eventsForDel)
                    {
                        ServerEvents.Remove(@event);
                    }

                    SaveChanges();
                }
            }
            catch (Exception ex)
            {
                GalsaRio.Log.Logger.LogW("+++++ Warning: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns true when any stored event has an id at or above eventId, not only an exact
        /// match. With stored ids 5 and 9, asking for 7 returns true and asking for 10 returns
        /// false.
        /// </summary>
        public bool ServerEventExists(long eventId)
        {
            lock (oLock)
            {
                return ServerEvents.Where(e => e.EventId >= eventId).Count() > 0;
            }
        }

        public void AddServerEvent(ServerChangeEvent serverEvent)
        {
            AddEvent(serverEvent, true);
        }

        /// <summary>
        /// Appends the event without looking for an existing EventId, so the same server event can
        /// be stored more than once.
        /// </summary>
        public void AddEvent(ServerChangeEvent serverEvent, bool doCommit)
        {
            lock (oLock)
            {
                ServerEvents.Add(serverEvent);
                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// The predicate is translated into the database query; the rows are materialized while the
        /// lock is held.
        /// </summary>
        public List<ServerChangeEvent> FindAllServerEvents(Expression<Func<ServerChangeEvent, bool>> predicate)
        {
            lock (oLock)
            {
                var filesFound = ServerEvents.Where(predicate);

                return filesFound.ToList();
            }
        }

        /// <summary>
        /// Returns the highest EventId, or 0 when the table is empty. The Count test is needed
        /// because Max over no rows throws for a non-nullable result.
        /// </summary>
        public long MaxServerEvent()
        {
            lock (oLock)
            {
                long maxEventId = ServerEvents.Count() > 0 ? ServerEvents.Max(e => e.EventId) : 0;

                return maxEventId;
            }
        }


        public void AddConflictFile(ESFiles file)
        {
            AddConflictFile(file, true);
        }

        /// <summary>
        /// Replaces any conflict with the same Name. The old rows are marked deleted without a
        /// save, then a new FilesConflict built from file is added. When doCommit is true, one
        /// SaveChanges writes the delete and the insert together; with false, both wait for the
        /// caller.
        /// </summary>
        public void AddConflictFile(ESFiles file, bool doCommit)
        {
            lock (oLock)
            {
                // Remove existing file conflict if exists
                var existed = RemoveConflictFile(file.Name, false, true);
                var newFile = Conflicts.Add(new FilesConflict(file));

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public bool RemoveConflictFile(string name)
        {
            return RemoveConflictFile(name, true);
        }

        public bool RemoveConflictFile(string name, bool doCommit)
        {
            return RemoveConflictFile(name, doCommit, false);
        }

        /// <summary>
        /// Marks every conflict whose Name equals name for deletion. It returns true if at least
        /// one was found, whether or not the deletion is saved now, because res only records that
        /// the loop ran.
        /// </summary>
        public bool RemoveConflictFile(string name, bool doCommit, bool skipRaiseEvent)
        {
            FilesConflict res = null;
            lock (oLock)
            {
                var result = Conflicts.Where(f => f.Name == name);
                foreach (var r in result)
                {
                    res = r;
                    Conflicts.Remove(r);
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }

            return res != null;
        }

        /// <summary>
        /// Removes each file's conflicts without saving, then saves once for the whole list. The
        /// nested calls re-enter oLock on the same thread.
        /// </summary>
        public void RemoveConflictFiles(List<ESFiles> files)
        {
            lock (oLock)
            {
                foreach (var file in files)
                {
                    RemoveConflictFile(file.Name, false);
                }

                SaveChanges();
            }
        }

        /// <summary>
        /// Deletes every conflict that matches the translated predicate and always saves.
        /// </summary>
        public void RemoveConflictFiles(Expression<Func<FilesConflict, bool>> predicate)
        {
            var list = new List<FilesConflict>();
            lock (oLock)
            {
                var result = Conflicts.Where(predicate);
                foreach (var r in result)
                {
                    Conflicts.Remove(r);
                    list.Add(r);
                }

                SaveChanges();
            }
        }

        public void RemoveConflictFilesStartsWith(string startsWith)
        {
            RemoveConflictFilesStartsWith(startsWith, true);
        }

        /// <summary>
        /// Plain prefix match on Name with no separator added, so Docs also matches a name under
        /// Docs2. Name is not lowered here, unlike the URL lookups on folder settings and sync
        /// options.
        /// </summary>
        public void RemoveConflictFilesStartsWith(string startsWith, bool doCommit)
        {
            lock (oLock)
            {
                var result = Conflicts.Where(f => f.Name.StartsWith(startsWith));
                foreach (var r in result)
                {
                    Conflicts.Remove(r);
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public void RemoveAllConflictFiles()
        {
            RemoveAllConflictFiles(true);
        }

        public void RemoveAllConflictFiles(bool doCommit)
        {
            lock (oLock)
            {
                var result = (from f in Conflicts select f);
                foreach (var r in result)
                {
                    Conflicts.Remove(r);
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns true when a conflict with exactly this Name exists.
        /// </summary>
        public bool ExistsConflictFile(string name)
        {
            lock (oLock)
            {
                var filesFound = Conflicts.Where(f => f.Name == name);

                return filesFound.Count() > 0;
            }
        }

        public bool ExistsConflictFilesStartsWith(string startsWith)
        {
            lock (oLock)
            {
                var filesFound = Conflicts.Where(f => f.Name.StartsWith(startsWith));

                return filesFound.Count() > 0;
            }
        }

        /// <summary>
        /// Returns the first conflict with exactly this Name, cast to ESFiles, or null when none
        /// exists.
        /// </summary>
        public ESFiles FindOneConflictFileByName(string name)
        {
            lock (oLock)
            {
                var filesFound = Conflicts.Where(f => f.Name == name);

                return filesFound.Count() > 0 ? filesFound.First() : null;
            }
        }

        /// <summary>
        /// The rows are materialized first, then each FilesConflict is cast to ESFiles in memory.
        /// </summary>
        public List<ESFiles> FindAllConflictFiles(Expression<Func<FilesConflict, bool>> predicate)
        {
            lock (oLock)
            {
                var filesFound = Conflicts.Where(predicate);

                return filesFound.ToList().ConvertAll(f => (ESFiles)f);
            }
        }

        public List<ESFiles> FindAllConflictFilesStartsWith(string startsWith)
        {
            lock (oLock)
            {
                var filesFound = Conflicts.Where(f => f.Name.StartsWith(startsWith));

                return filesFound.ToList().ConvertAll(f => (ESFiles)f);
            }
        }

        public List<ESFiles> RenameAllConflictFiles(string oldName, string newName, string oldUrl, string newUrl, bool isFolder) => RenameAllConflictFiles(oldName, newName, oldUrl, newUrl, isFolder, null);

        /// <summary>
        /// For a folder, matches the folder's own row and every row under oldName plus a backslash;
        /// for a file, it matches only the exact Name. Each match gets its Name prefix swapped and
        /// its FileName recomputed, and its FileURL prefix swapped when both URLs are given. For
        /// example, with oldName A and newName B, a row A\x.txt becomes Name B\x.txt with FileName
        /// x.txt. Nothing is saved here.
        /// </summary>
        public List<ESFiles> RenameAllConflictFiles(string oldName, string newName, string oldUrl, string newUrl, bool isFolder, Action<FilesConflict> action)
        {
            lock (oLock)
            {
                var result = isFolder ? Conflicts.Where(f => f.Name == oldName || f.Name.StartsWith(oldName + "\\")) : Conflicts.Where(f => f.Name == oldName);

                foreach (var r in result)
                {
                    // A pending rename whose OldName lies inside the moved folder has that OldName
                    // moved as well, so it still names a path under the new folder.
                    if (r.Action == ESFiles.FILE_RENAME && !String.IsNullOrEmpty(r.OldName) && r.OldName.StartsWith(oldName + "\\"))
                    {
                        r.OldName = newName + r.OldName.Substring(oldName.Length);
                    }
                    else if (r.Name == oldName)
                    {
                        // The renamed item itself stores its pre-rename Name in OldName. Children
                        // that are not renames keep their existing OldName.
                        r.OldName = r.Name;
                    }

                    r.Name = newName + r.Name.Substring(oldName.Length);
                    r.FileName = Path.GetFileName(r.Name);

                    // The length test keeps Substring within range. The span that is replaced is
                    // chosen by position, the first oldUrl.Length characters, and is not compared
                    // with oldUrl.
                    if (!String.IsNullOrEmpty(oldUrl) && !String.IsNullOrEmpty(newUrl) && r.FileURL.Length >= oldUrl.Length)
                    {
                        r.FileURL = newUrl + r.FileURL.Substring(oldUrl.Length);
                    }
                    if (action != null)
                    {
                        action(r);
                    }
                }

                // ToList repeats the query. The unsaved database still has the old names, so the
                // same rows come back as the tracked objects that were already renamed, and they
                // are then cast to ESFiles.
                return result.ToList().ConvertAll(f => (ESFiles)f);
            }
        }

        public int ConflictFilesCount()
        {
            lock (oLock)
            {
                return Conflicts.Count();
            }
        }

        /// <summary>
        /// Follows the same tracked-entry steps as UpdateFolderSettings. Concurrency exceptions are
        /// not caught here, so they reach the caller.
        /// </summary>
        public void UpdateConflictFile(FilesConflict file, Action<FilesConflict> action)
        {
            lock (oLock)
            {
                var fileInCache = this.Entry(file);
                if (fileInCache != null && fileInCache.State == EntityState.Detached)
                {
                    fileInCache = file.Id > 0 ? this.Entry(Conflicts.Where(f => f.Id == file.Id).SingleOrDefault())
                                              : null;
                }
                if (fileInCache != null)
                {
                    action(fileInCache.Entity);
                    fileInCache.State = EntityState.Modified;
                    this.SaveChanges();
                }
                else
                {
                    throw new ArgumentException("File do not belong this DbContext!", "file");
                }
            }
        }

        public void AddSyncOptions(SyncOptions options)
        {
            AddSyncOptions(options, true);
        }

        /// <summary>
        /// Upsert keyed on FileUrl, ignoring case. An existing row receives IsSynced, IsFolder and
        /// IsJustAddedToSync from options. Its OpenedCount, CheckedOutByOpen and stored URL casing
        /// stay as they were.
        /// </summary>
        public void AddSyncOptions(SyncOptions options, bool doCommit)
        {
            lock (oLock)
            {
                var dbOption = FindOneSyncOptionsByUrl(options.FileUrl);
                if (dbOption == null)
                {
                    dbOption = SyncOptions.Add(options);
                }
                else
                {
                    dbOption.IsSynced = options.IsSynced;
                    dbOption.IsFolder = options.IsFolder;
                    dbOption.IsJustAddedToSync = options.IsJustAddedToSync;
                }
                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Saves changes made directly on options. An Unchanged entry is switched to Modified so
        /// every mapped column is written. An entry that is already Added or Modified is saved as
        /// it is. A detached object is attached first, and Attach leaves it Unchanged.
        /// </summary>
        public void UpdateSyncOptions(SyncOptions options)
        {
            lock (oLock)
            {
                try
                {
                    var fileInCache = this.Entry(options);
                    if (fileInCache != null)
                    {
                        if (fileInCache.State == EntityState.Detached)
                        {
                            SyncOptions.Attach(options);
                        }
                        else if (fileInCache.State == EntityState.Unchanged)
                        {
                            fileInCache.State = EntityState.Modified;
                        }

                        SaveChanges();
                    }
                    else
                    {
                        throw new ArgumentException("File do not belong this DbContext!", "syncOptions");
                    }
                }
                catch (System.Data.Entity.Core.OptimisticConcurrencyException ex)
                {
                    GalsaRio.Log.Logger.LogW("!!!!! UpdateFile WARNING - Update SyncOptions <OptimisticConcurrencyException>: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs action on the tracked SyncOptions row, loaded by Id when options is detached, then
        /// marks it Modified and saves. A concurrency failure is logged and swallowed.
        /// </summary>
        public void UpdateSyncOptions(SyncOptions options, Action<SyncOptions> action)
        {
            lock (oLock)
            {
                try
                {
                    var fileInCache = this.Entry(options);
                    if (fileInCache != null && fileInCache.State == EntityState.Detached)
                    {
                        fileInCache = options.Id > 0 ? this.Entry(SyncOptions.Where(f => f.Id == options.Id).SingleOrDefault())
                                                     : null;
                    }
                    if (fileInCache != null)
                    {
                        action(fileInCache.Entity);
                        fileInCache.State = EntityState.Modified;
                        this.SaveChanges();
                    }
                    else
                    {
                        throw new ArgumentException("File do not belong this DbContext!", "syncOptions");
                    }
                }
                catch (System.Data.Entity.Core.OptimisticConcurrencyException ex)
                {
                    GalsaRio.Log.Logger.LogW("!!!!! UpdateFile WARNING - Update SyncOptions <OptimisticConcurrencyException>: {0}", ex.Message);
                }
            }
        }

        public void RemoveSyncOptions(string fileUrl)
        {
            RemoveSyncOptions(fileUrl, true);
        }

        /// <summary>
        /// Deletes every row whose URL equals fileUrl, ignoring case. Rows for children, and a
        /// stored form with a trailing separator, are not matched.
        /// </summary>
        public void RemoveSyncOptions(string fileUrl, bool doCommit)
        {
            lock (oLock)
            {
                string fileUrlLower = fileUrl.ToLower();
                var optionsForDel = SyncOptions.Where(f => f.FileUrl.ToLower() == fileUrlLower);
                SyncOptions options = null;
                foreach (var option in optionsForDel)
                {
                    SyncOptions.Remove(option);
                    options = option;
                }
                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public void RemoveAllSyncOptions()
        {
            RemoveAllSyncOptions(true);
        }

        /// <summary>
        /// Marks every sync option for deletion; the database changes only when SaveChanges runs.
        /// </summary>
        public void RemoveAllSyncOptions(bool doCommit)
        {
            var options = new List<SyncOptions>();
            lock (oLock)
            {
                var result = (from f in SyncOptions select f);
                foreach (var r in result)
                {
                    SyncOptions.Remove(r);
                    options.Add(r);
                }
                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public void RemoveSyncOptionsStartsWith(string startsWith)
        {
            RemoveSyncOptionsStartsWith(startsWith, true);
        }

        /// <summary>
        /// Prefix match that ignores case and adds no separator, so docs also removes docs2 and its
        /// children.
        /// </summary>
        public void RemoveSyncOptionsStartsWith(string startsWith, bool doCommit)
        {
            lock (oLock)
            {
                string startsWithLower = startsWith.ToLower();
                var result = SyncOptions.Where(f => f.FileUrl.ToLower().StartsWith(startsWithLower));
                var options = new List<SyncOptions>();
                foreach (var r in result)
                {
                    SyncOptions.Remove(r);
                    options.Add(r);
                }
                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns true when a row with this URL exists, ignoring case.
        /// </summary>
        public bool ExistsSyncOptions(string fileUrl)
        {
            lock (oLock)
            {
                string fileUrlLower = fileUrl.ToLower();
                var optionsFound = SyncOptions.Where(f => f.FileUrl.ToLower() == fileUrlLower);

                return optionsFound.Count() > 0;
            }
        }

        /// <summary>
        /// Returns true only when a row under the prefix is marked IsSynced; rows that are not
        /// synced are ignored.
        /// </summary>
        public bool ExistsSyncedOptionsStartsWith(string startsWith)
        {
            lock (oLock)
            {
                string startsWithLower = startsWith.ToLower();
                var optionsFound = SyncOptions.Where(fs => fs.FileUrl.ToLower().StartsWith(startsWithLower) && fs.IsSynced);

                return optionsFound.Count() > 0;
            }
        }

        /// <summary>
        /// Exact URL match ignoring case. It returns the tracked row, so edits to it are written by
        /// a later SaveChanges.
        /// </summary>
        public SyncOptions FindOneSyncOptionsByUrl(string fileUrl)
        {
            lock (oLock)
            {
                string fileUrlLower = fileUrl.ToLower();
                var optionsFound = SyncOptions.Where(f => f.FileUrl.ToLower() == fileUrlLower);

                return optionsFound.Count() > 0 ? optionsFound.First() : null;
            }
        }

        /// <summary>
        /// Works out the effective sync state of fileUrl and never returns null. It checks, in
        /// order: an exact row; then, when there is no row or the row is a folder that is not
        /// synced, any synced descendant; then the deepest folder row containing the URL; and
        /// finally a new unsynced object. Objects built here are not added to the context. An exact
        /// or ancestor row is returned as the tracked entity itself.
        /// </summary>
        public SyncOptions FindOneSyncOptionsIsSyncedByUrl(string fileUrl, bool isIncludeChilds = true)
        {
            lock (oLock)
            {
                SyncOptions options = FindOneSyncOptionsByUrl(fileUrl);

                if (options != null)
                {
                    // IsMatched is set on the tracked row itself, recording that the URL had its
                    // own entry.
                    options.IsMatched = true;

                    // A row with a positive OpenedCount is reported as not synced. It is swapped
                    // for a new object that keeps only IsFolder. For a file, the later steps then
                    // do not run, so the answer stays not synced.
                    if (options.OpenedCount > 0)
                    {
                        options = new SyncOptions()
                        {
                            FileUrl = fileUrl,
                            IsFolder = options.IsFolder,
                            IsMatched = false,
                            IsSynced = false
                        };
                    }
                }

                if (isIncludeChilds)
                {
                    // Runs when nothing matched exactly, or when the match is a folder that is not
                    // synced itself. In that case a synced descendant makes the URL count as
                    // synced.
                    if (options == null || (options.IsFolder && !options.IsSynced))
                    {
                        string separator = GetSeparatorForLink(fileUrl);
                        string fileUrlLower = fileUrl.ToLower() + separator;
                        // Descendants still flagged IsJustAddedToSync do not count. The separator
                        // after fileUrl keeps siblings that share its prefix out of the count.
                        var childsFound = SyncOptions.Where(f => f.FileUrl.ToLower().StartsWith(fileUrlLower) && f.IsSynced && !f.IsJustAddedToSync).Count();

                        if (childsFound > 0)
                        {
                            // The new object carries no IsFolder value from the exact row.
                            // HasSynced marks that the synced state came from descendants.
                            options = new SyncOptions()
                            {
                                FileUrl = fileUrl,
                                IsSynced = true,
                                HasSynced = true
                            };
                        }
                    }
                }

                if (options == null)
                {
                    string sep = GetSeparatorForLink(fileUrl);
                    string fileUrlLower = fileUrl.ToLower();
                    // Finds folder rows that are ancestors of fileUrl by testing the argument
                    // against each stored URL plus the separator. Sorting FileUrl in descending
                    // order puts a longer ancestor before its own prefix when both are stored with
                    // the same casing. For example, with rows a and a/b, a lookup of a/b/c picks
                    // a/b. The row returned has the ancestor's FileUrl, not fileUrl.
                    var optionsFound = SyncOptions.Where(f => f.IsFolder && fileUrlLower.StartsWith(f.FileUrl.ToLower() + sep))
                                                  .OrderByDescending(f => f.FileUrl);

                    options = optionsFound.FirstOrDefault();
                }

                if (options == null)
                {
                    // Fallback so callers can read IsSynced without checking for null.
                    options = new SyncOptions
                    {
                        FileUrl = fileUrl,
                        IsSynced = false
                    };
                }

                return options;
            }
        }

        public List<SyncOptions> FindAllSyncOptions(Expression<Func<SyncOptions, bool>> predicate)
        {
            lock (oLock)
            {
                var filesFound = SyncOptions.Where(predicate);

                return filesFound.ToList();
            }
        }

        public List<SyncOptions> FindAllSyncOptionsStartsWith(string startsWith)
        {
            lock (oLock)
            {
                var startsWithLower = startsWith.ToLower();
                var fsFound = SyncOptions.Where(fs => fs.FileUrl.ToLower().StartsWith(startsWithLower));

                return fsFound.ToList();
            }
        }

        public List<SyncOptions> RenameAllSyncOptions(string oldUrl, string newUrl) => RenameAllSyncOptions(oldUrl, newUrl, null);

        /// <summary>
        /// Applies the same prefix rewrite as RenameAllFoldersSettings and also clears
        /// IsJustAddedToSync on each moved row. Cleared rows count again in the descendant check of
        /// FindOneSyncOptionsIsSyncedByUrl. Nothing is saved here, and ToList returns the tracked,
        /// renamed objects.
        /// </summary>
        public List<SyncOptions> RenameAllSyncOptions(string oldUrl, string newUrl, Action<SyncOptions> action)
        {
            lock (oLock)
            {
                var separator = GetSeparatorForLink(oldUrl);
                var oldUrlLower = oldUrl.ToLower();
                var oldUrlLowerSep = oldUrl.ToLower() + separator;
                var optionsFound = SyncOptions.Where(f => f.FileUrl.ToLower() == oldUrlLower || f.FileUrl.ToLower().StartsWith(oldUrlLowerSep));

                foreach (var option in optionsFound)
                {
                    option.FileUrl = newUrl + option.FileUrl.Substring(oldUrl.Length);
                    option.IsJustAddedToSync = false;
                    if (action != null)
                    {
                        action(option);
                    }
                }

                return optionsFound.ToList();
            }
        }


        public void AddOpenedFile(OpenedFile file)
        {
            AddOpenedFile(file, true);
        }

        /// <summary>
        /// Upsert keyed on an exact FileUrl, which is compared without lowering, unlike sync
        /// options. An existing row receives RelPath, StorageId, Window, WasCheckedOut,
        /// LastModified and Size. Its ProcessId and IsFileLocked keep their stored values.
        /// </summary>
        public void AddOpenedFile(OpenedFile file, bool doCommit)
        {
            lock (oLock)
            {
                OpenedFile dbFile = FindOneOpenedFileByUrl(file.FileUrl);

                if (dbFile == null)
                {
                    OpenedFiles.Add(file);
                }
                else
                {
                    dbFile.RelPath = file.RelPath;
                    dbFile.StorageId = file.StorageId;
                    dbFile.Window = file.Window;
                    dbFile.WasCheckedOut = file.WasCheckedOut;
                    dbFile.LastModified = file.LastModified;
                    dbFile.Size = file.Size;
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public bool RemoveOpenedFile(string fileUrl)
        {
            return RemoveOpenedFile(fileUrl, true);
        }

        /// <summary>
        /// Returns whether any row matched the exact URL. Count and the deleting loop each run
        /// their own query.
        /// </summary>
        public bool RemoveOpenedFile(string fileUrl, bool doCommit)
        {
            lock (oLock)
            {
                var filesFound = OpenedFiles.Where(f => f.FileUrl == fileUrl);

                bool ret = filesFound.Count() > 0;

                foreach (var file in filesFound)
                {
                    OpenedFiles.Remove(file);
                }

                if (doCommit)
                {
                    SaveChanges();
                }

                return ret;
            }
        }

        /// <summary>
        /// Returns how many rows matched before removal. This is a plain prefix match with no
        /// separator, so rows that merely share the prefix are removed too.
        /// </summary>
        public int RemoveAllOpenedFilesStartsWith(string fileUrl, bool doCommit)
        {
            lock (oLock)
            {
                var filesFound = OpenedFiles.Where(f => f.FileUrl.StartsWith(fileUrl));
                int count = filesFound.Count();

                foreach (var file in filesFound)
                {
                    OpenedFiles.Remove(file);
                }

                if (doCommit)
                {
                    SaveChanges();
                }

                return count;
            }
        }

        public int RemoveAllOpenedFiles()
        {
            return RemoveAllOpenedFiles(true);
        }

        /// <summary>
        /// The count is read from the database before the loop. It therefore reports the rows
        /// marked for deletion even when doCommit is false and nothing has been deleted yet.
        /// </summary>
        public int RemoveAllOpenedFiles(bool doCommit)
        {
            lock (oLock)
            {
                int count = OpenedFiles.Count();

                foreach (var file in OpenedFiles)
                {
                    OpenedFiles.Remove(file);
                }

                if (doCommit)
                {
                    SaveChanges();
                }

                return count;
            }
        }

        /// <summary>
        /// Returns true when a row with exactly this URL exists; case is not lowered here.
        /// </summary>
        public bool ExistsOpenedFile(string fileUrl)
        {
            lock (oLock)
            {
                var filesFound = OpenedFiles.Where(f => f.FileUrl == fileUrl);

                return filesFound.Count() > 0;
            }
        }

        public bool ExistsOpenedFileStartsWith(string startsWith)
        {
            lock (oLock)
            {
                var filesFound = OpenedFiles.Where(f => f.FileUrl.StartsWith(startsWith));

                return filesFound.Count() > 0;
            }
        }

        /// <summary>
        /// Returns true when a row has exactly this RelPath.
        /// </summary>
        public bool ExistsOpenedFileByRelPath(string relPath)
        {
            lock (oLock)
            {
                var filesFound = OpenedFiles.Where(f => f.RelPath == relPath);

                return filesFound.Count() > 0;
            }
        }

        public OpenedFile FindOneOpenedFileByUrl(string fileUrl)
        {
            lock (oLock)
            {
                var filesFound = OpenedFiles.Where(f => f.FileUrl == fileUrl);

                return filesFound.Count() > 0 ? filesFound.First() : null;
            }
        }

        /// <summary>
        /// This overload takes an OpenedFile and follows the same tracked-entry steps as the
        /// conflict overload. doCommit chooses whether to save now; with false, the Modified state
        /// waits for a later SaveChanges.
        /// </summary>
        public void UpdateConflictFile(OpenedFile file, Action<OpenedFile> action, bool doCommit = true)
        {
            lock (oLock)
            {
                var fileInCache = this.Entry(file);
                if (fileInCache != null && fileInCache.State == EntityState.Detached)
                {
                    fileInCache = file.Id > 0 ? this.Entry(OpenedFiles.Where(f => f.Id == file.Id).SingleOrDefault())
                                              : null;
                }
                if (fileInCache != null)
                {
                    action(fileInCache.Entity);
                    fileInCache.State = EntityState.Modified;
                    if (doCommit)
                    {
                        this.SaveChanges();
                    }
                }
                else
                {
                    throw new ArgumentException("File do not belong this DbContext!", "file");
                }
            }
        }

        public void AddFileSyncRecord(FileSyncRecord record)
        {
            AddFileSyncRecord(record, true);
        }

        /// <summary>
        /// Upsert keyed on Id. A record whose Id has no row is added. For an existing Id, every
        /// column of TABLE_FSH except Id is copied onto the tracked row.
        /// </summary>
        public void AddFileSyncRecord(FileSyncRecord record, bool doCommit)
        {
            lock (oLock)
            {
                var dbRecord = FileSyncHistory.FirstOrDefault(r => r.Id == record.Id);
                if (dbRecord == null)
                {
                    dbRecord = FileSyncHistory.Add(record);
                }
                else
                {
                    dbRecord.Title = record.Title;
                    dbRecord.FullPath = record.FullPath;
                    dbRecord.LocalPath = record.LocalPath;
                    dbRecord.IsFolder = record.IsFolder;
                    dbRecord.Action = record.Action;
                    dbRecord.ActionDescription = record.ActionDescription;
                    dbRecord.Status = record.Status;
                    dbRecord.ParametersType = record.ParametersType;
                    dbRecord.ParametersSerialized = record.ParametersSerialized;
                    dbRecord.StartTime = record.StartTime;
                    dbRecord.EndTime = record.EndTime;
                    dbRecord.TaskType = record.TaskType;
                    dbRecord.ErrorMessage = record.ErrorMessage;
                    dbRecord.IsSync = record.IsSync;
                    dbRecord.IsFSW = record.IsFSW;
                    dbRecord.IsCancellable = record.IsCancellable;
                }

                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Uses the same steps as UpdateSyncOptions: an Unchanged entry becomes Modified, a
        /// detached record is attached first, and a concurrency failure is logged and swallowed.
        /// </summary>
        public void UpdateFileSyncRecord(FileSyncRecord record)
        {

            lock (oLock)
            {
                try
                {
                    var recordInCache = this.Entry(record);
                    if (recordInCache != null)
                    {
                        if (recordInCache.State == EntityState.Detached)
                        {
                            FileSyncHistory.Attach(record);
                        }
                        else if (recordInCache.State == EntityState.Unchanged)
                        {
                            recordInCache.State = EntityState.Modified;
                        }

                        SaveChanges();
                    }
                    else
                    {
                        throw new ArgumentException("File do not belong this DbContext!", "syncOptions");
                    }
                }
                catch (System.Data.Entity.Core.OptimisticConcurrencyException ex)
                {
                    GalsaRio.Log.Logger.LogW("!!!!! UpdateFile WARNING - Update SyncOptions <OptimisticConcurrencyException>: {0}", ex.Message);
                }
            }
        }

        public void RemoveFileSyncRecord(long id)
        {
            RemoveFileSyncRecord(id, true);
        }

        /// <summary>
        /// Deletes the row with this Id, if there is one. An unknown id still leads to SaveChanges
        /// when doCommit is true, and that save then has nothing to write.
        /// </summary>
        public void RemoveFileSyncRecord(long id, bool doCommit)
        {
            lock (oLock)
            {
                var recordsForDel = FileSyncHistory.Where(f => f.Id == id);
                FileSyncRecord record = null;
                foreach (var rec in recordsForDel)
                {
                    FileSyncHistory.Remove(rec);
                    record = rec;
                }
                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        public void RemoveAllFileSyncRecords()
        {
            RemoveAllFileSyncRecords(true);
        }

        /// <summary>
        /// Marks every history record for deletion; the rows go only when SaveChanges runs.
        /// </summary>
        public void RemoveAllFileSyncRecords(bool doCommit)
        {
            var records = new List<FileSyncRecord>();
            lock (oLock)
            {
                var result = (from f in FileSyncHistory select f);
                foreach (var r in result)
                {
                    FileSyncHistory.Remove(r);
                    records.Add(r);
                }
                if (doCommit)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns the tracked record with this Id, or null. Count and then First issue two
        /// queries.
        /// </summary>
        public FileSyncRecord FindOneFileSyncRecordById(long id)
        {
            lock (oLock)
            {
                var recordsFound = FileSyncHistory.Where(f => f.Id == id);

                return recordsFound.Count() > 0 ? recordsFound.First() : null;
            }
        }

        /// <summary>
        /// The predicate is translated into the database query, and the records are materialized
        /// while the lock is held.
        /// </summary>
        public List<FileSyncRecord> FindAllFileSyncRecords(Expression<Func<FileSyncRecord, bool>> predicate)
        {
            lock (oLock)
            {
                var filesFound = FileSyncHistory.Where(predicate);

                return filesFound.ToList();
            }
        }
    }
}
