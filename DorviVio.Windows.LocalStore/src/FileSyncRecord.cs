/*
 * Entity Framework row for the FileSyncHistory table, recording one sync task: its title and
 * paths, action and status text, serialized parameters with their type name, start and end times,
 * error message and flags.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    [Table("FileSyncHistory")]
    public class FileSyncRecord
    {
        [Key]
        public long Id { get; set; }
        public FileSyncRecord()
        {
        }

        public string Title { get; set; }

        public string FullPath { get; set; }
        public string LocalPath { get; set; }
        /// <summary>
        /// Nullable, so a record may leave this unset; Action and Status are the only required
        /// strings.
        /// </summary>
        public bool? IsFolder { get; set; }
        [Required]
        public string Action { get; set; }

        public string ActionDescription { get; set; }

        [Required]
        public string Status { get; set; }

        public string ParametersType { get; set; }
        public string ParametersSerialized { get; set; }

        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string TaskType { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsSync { get; set; }
        public bool IsFSW { get; set; }
        public bool IsCancellable { get; set; }

    }
}
