// Stand-in for PetaPoco (not served): IDatabase, ITransaction and Database with the calls the code
// makes. SQL is run as given, "@0", "@1", ... are bound to the arguments as parameters, and rows are
// mapped to a class's public properties by name (TableName, Ignore and ValueConverter attributes
// are honoured). A statement that does not start with SELECT gets "SELECT <columns> FROM <table>"
// put before it, as PetaPoco does. Save inserts when the Id is 0 (reading the new Id back
// with SQLite's last_insert_rowid()) and updates otherwise.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PetaPoco
{
    public interface IDatabase
    {
        IEnumerable<T> Query<T>(string sql, params object[] args);
        T FirstOrDefault<T>(string sql, params object[] args);
        int Execute(string sql, params object[] args);
        void Save(object poco);
        int Delete(object poco);
        int Delete<T>(string sql, params object[] args);
        ITransaction GetTransaction();
    }

    /// <summary>Commits on Complete; disposed without Complete, the work is rolled back.</summary>
    public interface ITransaction : IDisposable
    {
        void Complete();
    }

    public class Database : IDatabase
    {
        private static readonly Regex rxSelect = new Regex(@"\A\s*SELECT\s", RegexOptions.IgnoreCase);

        private readonly string _connectionString;
        private readonly DbProviderFactory _factory;
        private DbConnection _sharedConnection;
        private DbTransaction _transaction;
        private int _transactionDepth;
        private bool _transactionCancelled;

        public Database(string connectionString, DbProviderFactory factory)
        {
            _connectionString = connectionString;
            _factory = factory;
        }

        public IEnumerable<T> Query<T>(string sql, params object[] args)
        {
            var poco = PocoData.For(typeof(T));
            if (!rxSelect.IsMatch(sql))
            {
                var cols = string.Join(", ", poco.Columns.Select(c => c.Name));
                sql = $"SELECT {cols} FROM {poco.TableName} {sql}";
            }

            var result = new List<T>();
            Run(sql, args, cmd =>
            {
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add((T)poco.Read(reader));
                    }
                }
                return 0;
            });
            return result;
        }

        public T FirstOrDefault<T>(string sql, params object[] args)
        {
            return Query<T>(sql, args).FirstOrDefault();
        }

        public int Execute(string sql, params object[] args)
        {
            return Run(sql, args, cmd => cmd.ExecuteNonQuery());
        }

        public void Save(object poco)
        {
            var pd = PocoData.For(poco.GetType());
            var key = pd.PrimaryKey;
            var others = pd.Columns.Where(c => c != key).ToList();
            var values = others.Select(c => c.Get(poco)).ToList();
            var keyValue = key.Property.GetValue(poco);

            if (keyValue == null || keyValue.Equals(Activator.CreateInstance(key.Property.PropertyType)))
            {
                var sql = $"INSERT INTO {pd.TableName} ({string.Join(", ", others.Select(c => c.Name))}) " +
                          $"VALUES ({string.Join(", ", others.Select((c, i) => "@" + i))}); SELECT last_insert_rowid();";
                var id = Run(sql, values.ToArray(), cmd => cmd.ExecuteScalar());
                key.Set(poco, id);
            }
            else
            {
                values.Add(keyValue);
                var sql = $"UPDATE {pd.TableName} SET {string.Join(", ", others.Select((c, i) => c.Name + "=@" + i))} " +
                          $"WHERE {key.Name}=@{others.Count}";
                Run(sql, values.ToArray(), cmd => cmd.ExecuteNonQuery());
            }
        }

        public int Delete(object poco)
        {
            var pd = PocoData.For(poco.GetType());
            return Execute($"DELETE FROM {pd.TableName} WHERE {pd.PrimaryKey.Name}=@0", pd.PrimaryKey.Property.GetValue(poco));
        }

        public int Delete<T>(string sql, params object[] args)
        {
            return Execute($"DELETE FROM {PocoData.For(typeof(T)).TableName} {sql}", args);
        }

        public ITransaction GetTransaction()
        {
            return new Transaction(this);
        }

        #region Connection and transaction
        private TResult Run<TResult>(string sql, object[] args, Func<DbCommand, TResult> action)
        {
            var connection = _sharedConnection;
            if (connection == null)
            {
                connection = _factory.CreateConnection();
                connection.ConnectionString = _connectionString;
                connection.Open();
            }
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.Transaction = _transaction;
                    for (int i = 0; i < (args?.Length ?? 0); i++)
                    {
                        var p = cmd.CreateParameter();
                        p.ParameterName = "@" + i;
                        p.Value = args[i] ?? DBNull.Value;
                        cmd.Parameters.Add(p);
                    }
                    return action(cmd);
                }
            }
            finally
            {
                if (connection != _sharedConnection)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>Nested transactions join the outer one; the outer one commits only if none was aborted.</summary>
        private void BeginTransaction()
        {
            if (++_transactionDepth == 1)
            {
                _sharedConnection = _factory.CreateConnection();
                _sharedConnection.ConnectionString = _connectionString;
                _sharedConnection.Open();
                _transaction = _sharedConnection.BeginTransaction();
                _transactionCancelled = false;
            }
        }

        private void EndTransaction(bool completed)
        {
            _transactionCancelled |= !completed;
            if (--_transactionDepth == 0)
            {
                if (_transactionCancelled)
                {
                    _transaction.Rollback();
                }
                else
                {
                    _transaction.Commit();
                }
                _transaction.Dispose();
                _sharedConnection.Dispose();
                _transaction = null;
                _sharedConnection = null;
            }
        }

        private class Transaction : ITransaction
        {
            private Database _db;

            public Transaction(Database db)
            {
                _db = db;
                _db.BeginTransaction();
            }

            public void Complete()
            {
                _db?.EndTransaction(true);
                _db = null;
            }

            public void Dispose()
            {
                _db?.EndTransaction(false);
                _db = null;
            }
        }
        #endregion

        #region Mapping
        private class PocoColumn
        {
            public string Name;
            public PropertyInfo Property;
            public ValueConverterAttribute Converter;

            public object Get(object poco)
            {
                var value = Property.GetValue(poco);
                return Converter != null ? Converter.ConvertToDb(value) : value;
            }

            public void Set(object poco, object value)
            {
                if (value == DBNull.Value)
                {
                    value = null;
                }
                if (Converter != null)
                {
                    value = Converter.ConvertFromDb(value);
                }
                else if (value != null)
                {
                    var type = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
                    if (type.IsEnum)
                    {
                        value = Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    }
                    else if (!type.IsInstanceOfType(value))
                    {
                        value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    }
                }
                Property.SetValue(poco, value);
            }
        }

        private class PocoData
        {
            private static readonly Dictionary<Type, PocoData> cache = new Dictionary<Type, PocoData>();

            public Type Type;
            public string TableName;
            public List<PocoColumn> Columns;
            public PocoColumn PrimaryKey;

            public static PocoData For(Type type)
            {
                lock (cache)
                {
                    if (!cache.TryGetValue(type, out var pd))
                    {
                        pd = new PocoData
                        {
                            Type = type,
                            TableName = type.GetCustomAttribute<TableNameAttribute>()?.Value ?? type.Name,
                            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                .Where(p => p.CanRead && p.CanWrite && p.GetCustomAttribute<IgnoreAttribute>() == null)
                                .Select(p => new PocoColumn
                                {
                                    Name = p.Name,
                                    Property = p,
                                    Converter = p.GetCustomAttribute<ValueConverterAttribute>(true)
                                })
                                .ToList()
                        };
                        // PetaPoco's default primary key is the "ID" column, matched ignoring case.
                        pd.PrimaryKey = pd.Columns.FirstOrDefault(c => string.Equals(c.Name, "Id", StringComparison.OrdinalIgnoreCase));
                        cache[type] = pd;
                    }
                    return pd;
                }
            }

            public object Read(IDataRecord record)
            {
                var poco = Activator.CreateInstance(Type, true);
                for (int i = 0; i < record.FieldCount; i++)
                {
                    var column = Columns.FirstOrDefault(c => string.Equals(c.Name, record.GetName(i), StringComparison.OrdinalIgnoreCase));
                    column?.Set(poco, record.GetValue(i));
                }
                return poco;
            }
        }
        #endregion
    }
}
