/*
 * Entity Framework row in OpenedFiles describing a file opened from a storage: storage id, URL,
 * window, relative path, check-out and lock flags, time, size and process id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    [Table("OpenedFiles")]
    public class OpenedFile
    {
        [Key]
        public long Id { get; set; }
        public int StorageId { get; set; }
        public string FileUrl { get; set; }
        public int Window { get; set; }
        public string RelPath { get; set; }
        /// <summary>
        /// LocalPath is not stored, so it is empty after loading until code sets it again.
        /// </summary>
        [NotMapped]
        public string LocalPath { get; set; }
        public bool WasCheckedOut { get; set; }


        private DateTime fLastModified;

        public DateTime LastModified
        {
            get { return fLastModified; }
            // Unspecified kinds are converted to UTC as local time; fLastModified has no
            // initializer, so it starts as DateTime.MinValue.
            set { fLastModified = (value.Kind == DateTimeKind.Unspecified) ? value.ToUniversalTime() : value; }
        }

        public long Size { get; set; }

        /// <summary>
        /// Stores the PID number of the active process when a file is opened in a respective virtual drive
        /// </summary>
        public int ProcessId { get; set; }

        public bool IsFileLocked { get; set; }


        public override string ToString()
        {
            return $"Id: {Id}, StorageId: {StorageId}, Window: {Window}, RelPath: {RelPath}, Url: {FileUrl}"; 
        }
    }
}
