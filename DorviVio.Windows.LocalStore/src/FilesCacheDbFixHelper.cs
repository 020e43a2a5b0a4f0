using GalsaRio.Log;
using System;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;

namespace DorviVio.Windows.LocalStore
{
    internal class FilesCacheDbFixHelper
    {
        /// <summary>
        /// Patterns fed to string.Format: the table one uses placeholder {0} for the table name,
        /// the column one only {1} for the column name, anchored to the end of the message.
        /// </summary>
        protected static string MSG_ERROR_NO_SUCH_TABLE = @"no such table:\s.*{0}";
        protected static string MSG_ERROR_NO_SUCH_COLUMN = @"no such column:\s.*{1}$";

        IFilesCacheDb _db;

        public FilesCacheDbFixHelper(IFilesCacheDb db)
        {
            _db = db;
        }

        public bool CheckExceptionForNoTableErrorAndFix(Exception ex, string tableName, string sqlStmt)
        {
            return CheckExceptionForSqlErrorAndFix(ex, tableName, null, MSG_ERROR_NO_SUCH_TABLE, sqlStmt);
        }

        public bool CheckExceptionForNoColumnErrorAndFix(Exception ex, string tableName, string columnName, string sqlStmt)
        {
            return CheckExceptionForSqlErrorAndFix(ex, tableName, columnName, MSG_ERROR_NO_SUCH_COLUMN, sqlStmt);
        }

        protected bool CheckExceptionForSqlErrorAndFix(Exception ex, string tableName, string columnName, string errorRegex, string sqlStmt)
        {
            // Null or empty names become "-", so the formatted pattern and the log lines always
            // carry a value.
            string table = string.IsNullOrEmpty(tableName) ? "-" : tableName;
            string column = string.IsNullOrEmpty(columnName) ? "-" : columnName;

            // For example tableName Files gives no such table:\s.*Files, which is matched below
            // without regard to case.
            string errorMsgRegex = string.Format(errorRegex, table, column);

            // For EntityCommandExecutionException with an inner exception, the inner exception's
            // message is tested instead of the wrapper's.
            string exMsg = ex is System.Data.Entity.Core.EntityCommandExecutionException &&
                             ex.InnerException != null ? ex.InnerException.Message : ex.Message;

            string exceptionMsg = $" +++++ Table - {table}, Column - {column} \n\tERROR: {exMsg}, fixing...";

            // On a match the statement runs and true is returned; an exception from ExecuteSql
            // propagates to the caller and skips the success log.
            if (Regex.IsMatch(exMsg, errorMsgRegex, RegexOptions.IgnoreCase))
            {
                Logger.LogE(exceptionMsg);
                _db.ExecuteSql(sqlStmt);
                Logger.LogD(" ===== Table - {0}, Column - {1}, fixed successfully.", table, column);
                return true;
            }
            else
            {
                // Formatting with empty strings yields general patterns that match any
                // no-such-table or no-such-column message, case-sensitively; such errors for other
                // names are logged at debug level, anything else at error level, and false is
                // returned either way.
                string errorNoSuchTableMsgRegex = string.Format(MSG_ERROR_NO_SUCH_TABLE, "", "");
                string errorNoSuchColumnMsgRegex = string.Format(MSG_ERROR_NO_SUCH_COLUMN, "", "");
                if (Regex.IsMatch(exMsg, errorNoSuchTableMsgRegex) || Regex.IsMatch(exMsg, errorNoSuchColumnMsgRegex))
                {
                    Logger.LogD(exceptionMsg);
                }
                else
                {
                    Logger.LogE(" +++++ Error initialize table {0}", ex, table);
                }

                return false;
            }
        }

        public void CheckCreateIndex(string indexName, string sqlStmt)
        {
            var indexInfo = _db.ExecuteQuery<IndexInfo>($"PRAGMA index_info('{indexName?.Replace("'", "''")}')");
            if (indexInfo.Count() == 0)
            {
                _db.ExecuteSql(sqlStmt);
            }
        }
    }
}
