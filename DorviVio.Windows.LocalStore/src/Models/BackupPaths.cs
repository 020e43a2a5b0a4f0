/*
 * PetaPoco row for the BackupPaths table: an integer id and a path.
 */
using PetaPoco;

namespace DorviVio.Windows.LocalStore.Models
{
    [TableName("BackupPaths")]
    public class BackupPaths
    {
        [Column]
        public int Id { get; set; }

        [Column]
        public string Path { get; set; }
    }
}
