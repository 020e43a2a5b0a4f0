/*
 * Entity Framework row in RestrictedFolders holding a folder URL with its last sync time and last
 * event id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    [Table("RestrictedFolders")]
    public class RestrictedFolder
    {
        public string FolderUrl { get; set; }


        private DateTime _lastSyncTime = DateTime.MinValue;

        public DateTime LastSyncTime
        {
            get { return _lastSyncTime; }
            set { _lastSyncTime = (value.Kind == DateTimeKind.Unspecified) ? value.ToUniversalTime() : value; }
        }

        public int? LastEventId { get; set; }
        [Key]
        public long Id { get; set; }

        public RestrictedFolder()
        {
        }

        /// <summary>
        /// The time goes through LastSyncTime's setter, so an Unspecified value is converted to
        /// UTC; LastEventId stays null.
        /// </summary>
        public RestrictedFolder(string folderUrl, DateTime lastSyncTime)
        {
            FolderUrl = folderUrl;
            LastSyncTime = lastSyncTime;
        }


    }
}
