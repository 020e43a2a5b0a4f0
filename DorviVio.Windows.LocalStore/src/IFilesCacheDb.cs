using System.Data.Entity.Infrastructure;

namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// A database that the schema fix helper can run statements and queries on: the EF contexts
    /// and the PetaPoco-based table checks.
    /// </summary>
    public interface IFilesCacheDb
    {
        void ExecuteSql(string sqlStmt);

        DbRawSqlQuery<TElement> ExecuteQuery<TElement>(string sql, params object[] parameters);
    }
}
