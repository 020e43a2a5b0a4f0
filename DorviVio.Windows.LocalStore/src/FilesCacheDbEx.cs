/*
 * Prepares two SQLite tables: FilesHeadCache holds folder URLs, and FilesContentCache holds
 * per-file rows that point at a head row through FilesHeadId. DoInitDbForFilesCache probes each
 * table in turn. On failure it asks the shared fix helper to handle the error, and otherwise drops
 * and recreates the table before probing again. Any error that survives is logged and returned as
 * false, and raw SQL goes straight to the injected IDatabase.
 */
namespace DorviVio.Windows.LocalStore
{
    using GalsaRio.Log;
    using PetaPoco;
    using System;
    using System.Data.Entity.Infrastructure;
    using System.Data.SQLite;
    using System.Linq;
    using DorviVio.Windows.LocalStore.Models;

    public class FilesCacheDbEx : IFilesCacheDb {
        #region Constants
        private const string TABLE_FILESCACHE_DROP = "DROP TABLE FilesHeadCache;";
        private const string TABLE_FILESCACHE_CREATE = "CREATE TABLE FilesHeadCache (" +
            "Id                     INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL," +
            "FolderUrl              STRING   NOT NULL); ";


        private const string TABLE_CACHE_CONTENT_DROP = "DROP TABLE FilesContentCache;";
        /// <summary>
        /// FilesHeadId cascades, so deleting a FilesHeadCache row removes its content rows,
        /// provided SQLite foreign key enforcement is on for the connection. The column names must
        /// match the FilesContentCache model that the probe reads.
        /// </summary>
        private const string TABLE_CACHE_CONTENT_CREATE = "CREATE TABLE FilesContentCache (" +
            "Id                      INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL," +
            "FilesHeadId             INTEGER REFERENCES FilesHeadCache(Id) ON DELETE CASCADE NOT NULL," +
            "FileUrl                 STRING   NOT NULL," +
            "Name                    STRING   NOT NULL," +
            "IsFolder                BOOLEAN," +
            "Modified                DATETIME," +
            "Size                    BIGINT," +
            "IsSharedAsDrive         BOOLEAN," +
            "IsShared                BOOLEAN," +
            "WorkflowReferenceId     INTEGER," +
            "FavoriteId              INTEGER," +
            "TrackChangesReferenceId INTEGER," +
            "CheckOutBy              STRING," +
            "CheckedOutLock          BOOLEAN," +
            "Tags                    STRING," +
            "ViewSuppotStatus        INTEGER); ";

        #endregion
        #region management methods
        // currently only check whether the table existed or not. Can be extended to check whether the table structure match the model 

        private IDatabase _db;
        private FilesCacheDbFixHelper _dbFixHelper;

        /// <summary>
        /// Each instance gets its own fix helper bound to itself; nothing touches the database
        /// until DoInitDbForFilesCache runs.
        /// </summary>
        public FilesCacheDbEx(IDatabase db) {
            _db = db;
            _dbFixHelper = new FilesCacheDbFixHelper(this);
        }

        public bool DoInitDbForFilesCache()
        {

            try
            {
                #region 1. FilesHeadCache
                try
                {
                    // PetaPoco expands the bare LIMIT clause into a select of the FilesHeadCache
                    // model's columns, so a missing table or column throws here.
                    _db.FirstOrDefault<FilesHeadCache>("LIMIT 1");
                }
                catch (Exception e)
                {
                    // This is logged only as a warning because the failure may still be repaired;
                    // only a failure that escapes the second probe reaches the Error log.
                    Logger.Warn(e);

                    // A false result from the helper means the table is dropped and rebuilt empty,
                    // discarding all cached folder heads.
                    if (!_dbFixHelper.CheckExceptionForNoTableErrorAndFix(e, "FilesHeadCache",  TABLE_FILESCACHE_CREATE)) { 

                        {

                            // non match, purge db is the only choice
                            _db.Execute(TABLE_FILESCACHE_DROP);
                            _db.Execute(TABLE_FILESCACHE_CREATE);
                        }

                    }

                    // This second probe rethrows if the table is still unreadable, which skips the
                    // content table and ends in the outer catch.
                    _db.FirstOrDefault<FilesHeadCache>("LIMIT 1");
                }
                #endregion

                #region 2. FilesContentCache
                // This table is checked after FilesHeadCache so that the table its FilesHeadId
                // column references is already in place.
                try
                {
                    _db.FirstOrDefault<FilesContentCache>("LIMIT 1");
                }
                catch (Exception e)
                {
                    Logger.Warn(e);

                    if (!_dbFixHelper.CheckExceptionForNoTableErrorAndFix(e, "FilesContentCache", TABLE_CACHE_CONTENT_CREATE)) {

                        {
                            // non match, purge db is the only choice
                            _db.Execute(TABLE_CACHE_CONTENT_DROP);
                            // Recreating the content table clears only the cached entries;
                            // FilesHeadCache rows are left as they are.
                            _db.Execute(TABLE_CACHE_CONTENT_CREATE);
                        }
                    }

                    _db.FirstOrDefault<FilesContentCache>("LIMIT 1");
                }
                #endregion


                return true;
            }
            catch (Exception e)
            {
                // Any failure, including one from a DROP or CREATE, is logged and turned into
                // false, so callers must check the result.
                Logger.Error(e);
                return false;
            }

        }
        #endregion

        #region methods re-directed from LocalStoreSqlLiteEx
        public void ExecuteSql(string sqlStmt)
        {
            _db.Execute(sqlStmt);
        }
        #endregion

        #region Not supported by this class
        /// <summary>
        /// This always throws NotSupportedException; use ExecuteSql for statements on this
        /// database.
        /// </summary>
        public DbRawSqlQuery<TElement> ExecuteQuery<TElement>(string sql, params object[] parameters) {
            throw new NotSupportedException();
        }

        #endregion

    }
}
