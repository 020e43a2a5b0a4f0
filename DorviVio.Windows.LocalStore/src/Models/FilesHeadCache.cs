/*
 * PetaPoco row for FilesHeadCache; the Ignore list is neither read nor written and stays null
 * until code fills it.
 */
using PetaPoco;
using System.Collections.Generic;

namespace DorviVio.Windows.LocalStore.Models
{
    [TableName("FilesHeadCache")]
    public class FilesHeadCache
    {
        [Column]
        public int Id { get; set; }

        [Column]
        public string FolderUrl { get; set; }

        [Ignore]
        public List<FilesContentCache> FilesContentCache { get; set; }
    }
}
