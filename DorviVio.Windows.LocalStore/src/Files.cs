/*
 * Entity Framework entity for the Files table: the ESFiles state plus a database key. The copy
 * constructor takes any ESFiles and assigns its values through the setters, leaving Id at 0 so
 * that, by Entity Framework convention for a long key, the database assigns a new one.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    [Table("Files")]
    public class Files : ESFiles
    {
        [Key]
        public long Id { get; set; }

        public Files()
        {
        }

        /// <summary>
        /// IsFolder is copied before Type so that Type's exact value ends up stored; LocalLMT and
        /// LastActionAttempt pass through their converting setters again, which keeps Utc and Local
        /// values unchanged.
        /// </summary>
        public Files(ESFiles file)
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
            ServerCreationTime = file.ServerCreationTime;
            ServerSize = file.ServerSize;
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
