/*
 * Entity Framework entity for the Conflicts table: ESFiles state plus a key, local and remote
 * hashes and a ConflictType. The copy constructor accepts any ESFiles and also carries the
 * conflict fields when the source is itself a FilesConflict. ToString formats local and server
 * times, sizes and hashes for logging.
 */
using GalsaRio.Common.Utils;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{

    [Table("Conflicts")]
    public class FilesConflict : ESFiles
    {
        [Key]
        public long Id { get; set; }
        public string LocalHash { get; set; }
        public string RemoteHash { get; set; }

        public ConflictType ConflictType { get; set; }

        public FilesConflict() { }

        /// <summary>
        /// Base values go through the setters, with IsFolder before Type so the exact Type
        /// survives; Id stays 0.
        /// </summary>
        public FilesConflict(ESFiles file)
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

            // For a plain ESFiles or another subclass the cast gives null, so the hashes stay null
            // and ConflictType keeps its default.
            var conflictFile = file as FilesConflict;
            if (conflictFile != null)
            {
                this.LocalHash = conflictFile.LocalHash;
                this.RemoteHash = conflictFile.RemoteHash;

                this.ConflictType = conflictFile.ConflictType;
            }
        }

        public override string ToString()
        {
            // ServerLMT is converted with DateTimeUtil.DateTimeFromUnixTimestamp before printing,
            // while LocalLMT prints as stored.
            return string.Format("conflictFile - {0}, ModTime - (local: {1}, remote: {2}), Size - (local: {3}, remote: {4}), Hash - (local: {5}, remote: {6}", base.ToString(), LocalLMT, DateTimeUtil.DateTimeFromUnixTimestamp(ServerLMT), LocalSize, ServerSize, LocalHash, RemoteHash);
        }
    }
}
