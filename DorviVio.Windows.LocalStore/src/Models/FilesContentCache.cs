/*
 * PetaPoco row for FilesContentCache: one item's URL, name, folder flag, time, size, sharing and
 * check-out state, tags and optional reference ids. FilesHeadId is a plain integer column;
 * FilesHeadCache holds a list of these rows that PetaPoco ignores.
 */
using PetaPoco;
using System;
using System.ComponentModel.DataAnnotations;

namespace DorviVio.Windows.LocalStore.Models
{
    [TableName("FilesContentCache")]
    public class FilesContentCache
    {
        [Column]
        public int Id { get; set; }

        [Column]
        public int FilesHeadId { get; set; }

        [Column]
        public string FileUrl { get; set; }

        /// <summary>
        /// Passes through TitleConverter, whose casts leave strings unchanged in both directions.
        /// </summary>
        [Column]

        [TitleConverter]
        public string Name { get; set; }

        [Column]
        public bool IsFolder { get; set; }

        [Column]
        public DateTime Modified { get; set; }

        [Column]
        public long Size { get; set; }

        [Column]
        public bool IsSharedAsDrive { get; set; }

        [Column]
        public bool IsShared { get; set; }

        [Column]
        public int? WorkflowReferenceId { get; set; }

        [Column]
        public int? FavoriteId { get; set; }

        [Column]
        public int? TrackChangesReferenceId { get; set; }

        [Column]
        public int? ViewSuppotStatus { get; set; }

        [Column]
        public string CheckOutBy { get; set; }
        [Column]
        public bool CheckedOutLock { get; set; }

        [Column]
        public string Tags { get; set; }
    }
}
