using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace DorviVio.Windows.LocalStore.Helpers
{
    /// <summary>
    /// EF6 setup for the local store, found by EF in this assembly. The contexts run on the EF6
    /// provider System.Data.SQLite.EF6 1.0.115.5 over the ADO.NET provider System.Data.SQLite 2.0.4,
    /// which calls the plain SQLite library and so loads on any processor. Three things the EF6
    /// provider takes from its own 1.0 assembly and native library are supplied here: its provider
    /// manifest is built without the 1.0 connection-string parser, its "last_rows_affected()" is
    /// sent as SQLite's changes(), and its CHARINDEX function is registered.
    /// </summary>
    public class LocalStoreDbConfiguration : DbConfiguration
    {
        public LocalStoreDbConfiguration()
        {
            SQLiteFunction.RegisterFunction(typeof(CharIndexFunction));

            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", new ProviderServices());
        }

        /// <summary>
        /// 1-based position of the first argument in the second, 0 when absent: what the EF6
        /// provider writes for IndexOf, StartsWith and Contains.
        /// </summary>
        [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
        private class CharIndexFunction : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] is string needle && args[1] is string haystack)
                {
                    return (long)haystack.IndexOf(needle, StringComparison.Ordinal) + 1;
                }
                return null;
            }
        }

        private class ProviderServices : DbProviderServices
        {
            private readonly DbProviderServices _inner = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));

            protected override string GetDbProviderManifestToken(DbConnection connection)
            {
                return _inner.GetProviderManifestToken(connection);
            }

            /// <summary>
            /// The provider's own manifest, built as its constructor does (embedded manifest XML,
            /// then the date and GUID options of the token, which is the connection string).
            /// </summary>
            protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
            {
                var type = _inner.GetType().Assembly.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest");
                var manifest = FormatterServices.GetUninitializedObject(type);
                var xml = type.GetMethod("GetProviderManifest", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                typeof(DbXmlEnabledProviderManifest)
                    .GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(XmlReader) }, null)
                    .Invoke(manifest, new[] { xml });

                var builder = new DbConnectionStringBuilder { ConnectionString = manifestToken };
                var options = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string key in builder.Keys)
                {
                    options[key] = Convert.ToString(builder[key]);
                }
                type.GetMethod("SetFromOptions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manifest, new object[] { options });
                return (DbProviderManifest)manifest;
            }

            protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
            {
                return new CommandDefinition(_inner.CreateCommandDefinition(providerManifest, commandTree));
            }

            protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
            {
                _inner.SetParameterValue(parameter, parameterType, value);
            }
        }

        private class CommandDefinition : DbCommandDefinition
        {
            private readonly DbCommandDefinition _inner;

            public CommandDefinition(DbCommandDefinition inner)
            {
                _inner = inner;
            }

            public override DbCommand CreateCommand()
            {
                var command = _inner.CreateCommand();
                command.CommandText = command.CommandText.Replace("last_rows_affected()", "changes()");
                return command;
            }
        }
    }
}
