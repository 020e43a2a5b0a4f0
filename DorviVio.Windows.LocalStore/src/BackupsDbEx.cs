/*
 * Ensures the SQLite BackupPaths table exists and can be read through the BackupPaths model,
 * rebuilding it when needed, and passes raw statements to the same IDatabase. The constructor
 * binds a fix helper to this instance. DoInitDbForBackups must run before other code relies on the
 * table, and it reports failure as false rather than throwing.
 */
namespace DorviVio.Windows.LocalStore
{
    using GalsaRio.Log;
    using PetaPoco;
    using System;
    using System.Data.Entity.Infrastructure;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;
    using DorviVio.Windows.LocalStore.Models;

    public class BackupsDbEx : IFilesCacheDb {
        #region Constants

        private const string TABLE_BACKUP_PATHS_DROP = "DROP TABLE BackupPaths;";
        /// <summary>
        /// The probe in DoInitDbForBackups reads through the BackupPaths model, so these columns
        /// have to match what that model selects.
        /// </summary>
        private const string TABLE_BACKUP_PATHS_CREATE = "CREATE TABLE BackupPaths (" +
            "Id                     INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL," +
            "Path                   STRING   NOT NULL); ";


        #endregion
        #region management methods
        // currently only check whether the table existed or not. Can be extended to check whether the table structure match the model 

        private IDatabase _db;
        private FilesCacheDbFixHelper _dbFixHelper;

        public BackupsDbEx(IDatabase db) {
            _db = db;
            _dbFixHelper = new FilesCacheDbFixHelper(this);
        }

        public bool DoInitDbForBackups()
        {

            try
            {
                #region BackupPaths
                try
                {
                    // PetaPoco turns a statement that lacks SELECT into a select of the model's
                    // columns, so this throws when the table or one of those columns is missing.
                    _db.FirstOrDefault<BackupPaths>("LIMIT 1");
                }
                catch (Exception e)
                {
                    // When the helper returns false, the table is dropped and recreated empty,
                    // which discards any stored paths. The second probe then rethrows if the table
                    // is still unreadable, and the outer catch turns that into false.
                    if (!_dbFixHelper.CheckExceptionForNoTableErrorAndFix(e, "BackupPaths", TABLE_BACKUP_PATHS_CREATE)) {
                        _db.Execute(TABLE_BACKUP_PATHS_DROP);
                        _db.Execute(TABLE_BACKUP_PATHS_CREATE);

                    }

                    _db.FirstOrDefault<BackupPaths>("LIMIT 1");
                }
                #endregion


                return true;
            }
            catch (Exception e)
            {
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
        /// Callers that hold this object as IFilesCacheDb get NotSupportedException here; only
        /// ExecuteSql is passed through.
        /// </summary>
        public DbRawSqlQuery<TElement> ExecuteQuery<TElement>(string sql, params object[] parameters) {
            throw new NotSupportedException();
        }

        #endregion

    }
}
