using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Log;
using PetaPoco;
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace DorviVio.Windows.LocalStore.Helpers
{
    /// <summary>
    /// Creates and opens the local store database in the folder of the executable and hands out its
    /// contexts. One instance is registered (LocalStoreModule); the last one made is Instance.
    /// </summary>
    public class DbContextHelper
    {
        public static DbContextHelper Instance { get; private set; }

        private readonly string _dbFolder;
        private readonly IMessenger _messenger;

        public DbContextHelper(string executablePath, IMessenger messenger)
        {
            _dbFolder = Path.GetDirectoryName(Path.GetFullPath(executablePath));
            _messenger = messenger;
            Instance = this;
        }

        /// <summary>
        /// The shared downloads context, set by DoInitializeDb.
        /// </summary>
        public DownloadsDbContext DownloadsDb { get; private set; }

        /// <summary>
        /// The same database file through PetaPoco, for the files cache and backup tables.
        /// </summary>
        public IDatabase FilesCacheDb { get; private set; }

        /// <summary>
        /// Creates the database file from its template when it is missing, opens it and brings every
        /// table up to the schema the code expects. False when any table could not be made readable.
        /// </summary>
        public bool DoInitializeDb()
        {
            try
            {
                var dbFile = GetDbFileName(typeof(DownloadsDbContext));
                FileCacheDbContext.CreateDatabaseIfNotExist(dbFile);

                DownloadsDb = InitFileCacheContext<DownloadsDbContext>();
                FilesCacheDb = new Database(GetConnectionString(dbFile), SQLiteFactory.Instance);

                // Every check runs, so each logs its own failure.
                return DownloadsDb.CheckUpgradeDb() &
                       new FilesCacheDbEx(FilesCacheDb).DoInitDbForFilesCache() &
                       new BackupsDbEx(FilesCacheDb).DoInitDbForBackups();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// A new context of type T on its own connection to T's database file.
        /// </summary>
        public T InitFileCacheContext<T>() where T : FileCacheDbContext
        {
            var connection = new SQLiteConnection(GetConnectionString(GetDbFileName(typeof(T))));
            var context = (T)Activator.CreateInstance(typeof(T), connection);
            context.Messenger = _messenger;
            return context;
        }

        /// <summary>
        /// The file named by the context's DbContextFilename; a context without one uses the
        /// downloads database.
        /// </summary>
        private string GetDbFileName(Type contextType)
        {
            var attribute = contextType.GetCustomAttribute<DbContextFilenameAttribute>()
                            ?? typeof(DownloadsDbContext).GetCustomAttribute<DbContextFilenameAttribute>();
            return Path.Combine(_dbFolder, attribute.Filename);
        }

        private static string GetConnectionString(string dbFile)
        {
            return new SQLiteConnectionStringBuilder { DataSource = dbFile }.ConnectionString;
        }
    }
}
