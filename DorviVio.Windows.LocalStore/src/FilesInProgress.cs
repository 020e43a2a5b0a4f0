/*
 * Entity Framework entity for the FilesInProgress table, holding ESFiles state plus a key. Its
 * copy constructor mirrors those of Files and FilesConflict, assigning each value of the given
 * ESFiles through the setters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace DorviVio.Windows.LocalStore
{
    [Table("FilesInProgress")]
    public class FilesInProgress : ESFiles
    {

        [Key]
        public long Id { get; set; }

        public FilesInProgress()
        {
        }

        /// <summary>
        /// Id is left at 0 for the database to fill; IsFolder is assigned before Type, so for Type
        /// 0 the first sets 2 and the second restores 0. A null file throws NullReferenceException
        /// on the first read.
        /// </summary>
        public FilesInProgress(ESFiles file)
        {
            Action = file.Action;
            FileAction = file.FileAction;
            Error = file.Error;
            ErrorAttempts = file.ErrorAttempts;
            EventSource = file.EventSource;
            ExpiryDate = file.ExpiryDate;
            FileName = file.FileName;
            FileURL = file.FileURL;
            IsFolder = file.IsFolder;
            IsSharedIn = file.IsSharedIn;
            LocalLMT = file.LocalLMT;
            LocalSize = file.LocalSize;
            Name = file.Name;
            OldName = file.OldName;
            Owner = file.Owner;
            OwnerFullName = file.OwnerFullName;
            ProgressMax = file.ProgressMax;
            ProgressPosition = file.ProgressPosition;
            ServerLMT = file.ServerLMT;
            ServerSize = file.ServerSize;
            ServerCreationTime = file.ServerCreationTime;
            ShareID = file.ShareID;
            Status = file.Status;
            StorageName = file.StorageName;
            Type = file.Type;
            LastActionAttempt = file.LastActionAttempt;
            MD5Hash = file.MD5Hash;

            CheckedOutBy = file.CheckedOutBy;
            CheckedOutLock = file.CheckedOutLock;
            FileActivityAction = file.FileActivityAction;
        }
    }
}
