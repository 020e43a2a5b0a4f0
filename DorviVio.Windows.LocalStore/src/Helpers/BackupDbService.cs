/*
 * Reads, adds and deletes BackupPaths rows through PetaPoco, using the database object taken from
 * DbContextHelper.
 */
using DorviVio.Windows.LocalStore.Models;
using PetaPoco;
using System.Collections.Generic;

namespace DorviVio.Windows.LocalStore.Helpers
{
    public class BackupDbService
    {
        /// <summary>
        /// Static, so every instance shares it and each construction replaces it for all of them.
        /// </summary>
        private static IDatabase petaPocoDB;

        public BackupDbService(DbContextHelper dbContextHelper)
        {
            petaPocoDB = dbContextHelper.FilesCacheDb;
        }


        public IEnumerable<BackupPaths> LoadBackupPathsFromDB()
        {
            return petaPocoDB.Query<BackupPaths>("SELECT * FROM BackupPaths");
        }

        public BackupPaths LoadBackupPathsFromDB(string path)
        {
            // PetaPoco completes a query that starts with WHERE into a SELECT on the BackupPaths
            // table; returns null when no row matches.
            return petaPocoDB.FirstOrDefault<BackupPaths>("WHERE Path=@0", path);
        }

        public void AddBackupPaths(IEnumerable<string> paths)
        {
            if (paths != null)
            {
                // Each path is looked up before saving, so existing paths and repeats within the
                // list are stored once; a null list does nothing.
                foreach (var backupPath in paths)
                {
                    var backupPathsDb = LoadBackupPathsFromDB(backupPath);
                    if (backupPathsDb == null)
                    {
                        petaPocoDB.Save(new BackupPaths { Path = backupPath });
                    }
                }
            }
        }

        public void DeleteBackupPath(string path)
        {
            int res = petaPocoDB.Delete<BackupPaths>("WHERE Path=@0", path);
        }
    }
}
