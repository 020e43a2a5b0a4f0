/*
 * Carries the state of one file or folder item for the sync code: names and URL, server and local
 * times and sizes, type and status codes, error and retry data, sharing, check-out and
 * mapped-folder paths. Most properties wrap private fields that start at chosen defaults, and
 * three setters turn Unspecified-kind times into UTC. Files, FilesConflict and FilesInProgress
 * derive from it and copy these values into their own tables, while NotMapped and XmlIgnore keep
 * some members out of database columns or XML. XmlInclude lets XmlSerializer write a Files
 * instance where an ESFiles is declared.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

[assembly: CLSCompliant(true)]
namespace DorviVio.Windows.LocalStore
{

    [XmlInclude(typeof(Files))]
    public class ESFiles
    {
        private string fFileName = String.Empty;
        private string fFileURL = String.Empty;
        /// <summary>
        /// No initializer, so Action starts at 0, which matches none of the FILE_ codes 1 to 12.
        /// </summary>
        private int fAction;
        private string fName = String.Empty;
        private string fOldName = String.Empty;
        /// <summary>
        /// The server and local times and sizes start at -1 rather than the type default of 0.
        /// </summary>
        private long fServerLMT = -1;
        private long fServerCreationTime = -1;
        /// <summary>
        /// Field initializers bypass the property setters, so DateTime.MinValue keeps its
        /// Unspecified kind here instead of being converted to UTC.
        /// </summary>
        private DateTime fLocalLMT = DateTime.MinValue;
        private long fLocalSize = -1;
        private long fServerSize = -1;
        private int fType;
        private int fStatus;
        private bool fError = false;
        private int fErrorAttempts = 0;
        /// <summary>
        /// Starts at -100, which equals none of SYSTEM_WATCHER_EVENT, SERVER_EVENT or
        /// SHARED_FILE_EVENT until a caller sets EventSource.
        /// </summary>
        private int fEventSource = -100;
        private string fOwner = String.Empty;
        private DateTime fExpiryDate = DateTime.MinValue;
        private string fShareId = String.Empty;
        private string fOwnerFullName = String.Empty;
        private bool fIsSharedIn = false;
        private DateTime fLastActionAttempt = DateTime.MinValue;
        private string fMappedFolderOldPath = System.String.Empty;
        private string fMappedFolderNewPath = System.String.Empty;
        private string fMD5Hash = "";
        private bool fCheckedOutByOpen = false;
        private bool fCheckedOutLock = false;
        /// <summary>
        /// Unlike the other string fields this one has no initializer, so CheckedOutBy reads null
        /// on a new instance.
        /// </summary>
        private string fCheckedOutBy;
        private int fFileActivityAction = -1;
        private string fErrorMessage = "";

        /// <summary>
        /// Codes stored in EventSource.
        /// </summary>
        public const int SYSTEM_WATCHER_EVENT = 100;
        public const int SERVER_EVENT = 200;
        public const int SHARED_FILE_EVENT = 300;

        /// <summary>
        /// Codes for the int Action property; they are separate from the QueueFileAction enum held
        /// in FileAction.
        /// </summary>
        public const int FILE_CREATE = 1;
        public const int FILE_DELETE = 2;
        public const int FILE_RENAME = 3;
        public const int FILE_CHANGE = 4;
        public const int FILE_DOWNLOAD = 5;
        public const int FILE_UPLOAD = 6;
        public const int FILE_CONFLICT = 7;
        public const int FILE_COPY = 8;
        public const int RENAME_MAPPED_FOLDER = 9;
        public const int FILE_SERVER_RENAME = 10;
        public const int FILE_LOCALCOPY = 11;
        public const int FILE_CHECKEDOUT_CHANGE = 12;


        /// <summary>
        /// Values for Type; IsFolder reads and writes these two.
        /// </summary>
        public const int FOLDER_TYPE = 1;
        public const int FILE_TYPE = 2;

        /// <summary>
        /// Values for Status.
        /// </summary>
        public const int STATUS_CREATED = 1;
        public const int STATUS_UPDATED = 2;


        /// <summary>
        /// Plain int code kept apart from FileAction; setting one never changes the other.
        /// </summary>
        public int Action
        {
            get { return fAction; }
            set { fAction = value; }
        }

        /// <summary>
        /// Marked Required; IsServerEvent tests this enum, not the int Action.
        /// </summary>
        [Required]
        public virtual QueueFileAction FileAction { get; set; }

        /// <summary>
        /// Derived from FileAction: true for exactly the four Server_ members tested, false for any
        /// other value.
        /// </summary>
        [NotMapped]
        public bool IsServerEvent
        {
            get { return FileAction == QueueFileAction.Server_ChangeOrCreate || FileAction == QueueFileAction.Server_Delete || FileAction == QueueFileAction.Server_Rename || FileAction == QueueFileAction.Server_RenameMappedFolder; }
        }

        /// <summary>
        /// Kept only in memory; the ServerChangeEvent constructor copies EventId and EventTime into
        /// its own columns.
        /// </summary>
        [NotMapped]
        public long EventId { get; set; }
        [NotMapped]
        public DateTime EventTime { get; set; }
        public string FileName
        {
            get { return fFileName; }
            set { fFileName = value; }
        }
        public string FileURL
        {
            get { return fFileURL; }
            set { fFileURL = value; }
        }
        /// <summary>
        /// Required, and returned by ToString.
        /// </summary>
        [Required]
        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }
        public string OldName
        {
            get { return fOldName; }
            set { fOldName = value; }
        }
        public long ServerLMT
        {
            get { return fServerLMT; }
            set { fServerLMT = value; }
        }
        public long ServerCreationTime
        {
            get { return fServerCreationTime; }
            set { fServerCreationTime = value; }
        }
        public DateTime LocalLMT
        {
            get { return fLocalLMT; }
            // Unspecified kinds are treated as local time and converted, so 10:00 Unspecified on a
            // machine at UTC+2 is stored as 08:00 Utc; Utc and Local values are stored unchanged.
            set { fLocalLMT = (value.Kind == DateTimeKind.Unspecified) ? value.ToUniversalTime() : value; }
        }

        public long LocalSize
        {
            get { return fLocalSize; }
            set { fLocalSize = value; }
        }
        public long ServerSize
        {
            get { return fServerSize; }
            set { fServerSize = value; }
        }
        public int Status
        {
            get { return fStatus; }
            set { fStatus = value; }
        }
        public int Type
        {
            get { return fType; }
            set { fType = value; }
        }
        public bool Error
        {
            get { return fError; }
            set { fError = value; }
        }
        public int ErrorAttempts
        {
            get { return fErrorAttempts; }
            set { fErrorAttempts = value; }
        }
        public int EventSource
        {
            get { return fEventSource; }
            set { fEventSource = value; }
        }
        public DateTime LastActionAttempt
        {
            get { return fLastActionAttempt; }
            // Same kind rule as LocalLMT.
            set { fLastActionAttempt = (value.Kind == DateTimeKind.Unspecified) ? value.ToUniversalTime() : value; }
        }

        public string MD5Hash
        {
            get { return fMD5Hash; }
            set { fMD5Hash = value; }
        }
        
        public bool CheckedOutLock
        {
            get { return fCheckedOutLock; }
            set { fCheckedOutLock = value; }
        }
        public string CheckedOutBy
        {
            get { return fCheckedOutBy; }
            set { fCheckedOutBy = value; }
        }

       

        /// <summary>
        /// Extra info determining File Action, it can be for example (File Restored, File Modified...)
        /// </summary>
        public int FileActivityAction
        {
            get { return fFileActivityAction; }
            set { fFileActivityAction = value; }
        }
       
        public string ErrorMessage
        {
            get { return fErrorMessage; }
            set { fErrorMessage = value; }
        }



        /// <summary>
        /// Derived from Type, so not stored or serialized itself: reads true only when Type is 1,
        /// and writing it sets Type to 1 or 2; a Type of 0 reads false and becomes 2 if false is
        /// written back.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsFolder
        {
            get { return this.Type == FOLDER_TYPE; }
            set { Type = value ? FOLDER_TYPE : FILE_TYPE; }
        }

        /// <summary>
        /// Owner and the sharing members below are kept out of the database but are still written
        /// to XML.
        /// </summary>
        [NotMapped]
        public string Owner
        {
            get { return fOwner; }
            set { fOwner = value; }
        }

        [NotMapped]
        public DateTime ExpiryDate
        {
            get { return fExpiryDate; }
            set { fExpiryDate = value; }
        }

        [NotMapped]
        public string ShareID
        {
            get { return fShareId; }
            set { fShareId = value; }
        }
        [NotMapped]
        public string OwnerFullName
        {
            get { return fOwnerFullName; }
            set { fOwnerFullName = value; }
        }

        [NotMapped]
        public bool IsSharedIn
        {
            get { return fIsSharedIn; }
            set { fIsSharedIn = value; }
        }

        /// <summary>
        /// Progress values live only in memory, excluded from both the database and XML.
        /// </summary>
        [XmlIgnore, NotMapped]
        public int ProgressMax { get; set; }
        [XmlIgnore, NotMapped]
        public int ProgressPosition { get; set; }

        /// <summary>
        /// Needed in logging what virtual drive this path is in
        /// </summary>
        [XmlIgnore, NotMapped] 
        public string StorageName { get; set; }



        /// <summary>
        /// The mapped-folder paths are not stored in the tables but are written to XML.
        /// </summary>
        [NotMapped]
        public string MappedFolderOldPath
        {
            get { return fMappedFolderOldPath; }
            set { fMappedFolderOldPath = value; }
        }


        [NotMapped]
        public string MappedFolderNewPath
        {
            get { return fMappedFolderNewPath; }
            set { fMappedFolderNewPath = value; }
        }

        /// <summary>
        /// Returns Name as is, which can be null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Builds a new base ESFiles through the property setters, so calling it on a Files or
        /// FilesConflict drops Id and the other subclass data. IsFolder is set before Type, so
        /// Type's exact value wins: for Type 0, IsFolder false first sets 2, then Type restores 0.
        /// </summary>
        public ESFiles Clone()
        {
            var file = new ESFiles()
            {
                Action = this.Action,
                Error = this.Error,
                ErrorAttempts = this.ErrorAttempts,
                EventSource = this.EventSource,
                ExpiryDate = this.ExpiryDate,
                FileName = this.FileName,
                FileURL = this.FileURL,
                IsFolder = this.IsFolder,
                IsSharedIn = this.IsSharedIn,
                LocalLMT = this.LocalLMT,
                LocalSize = this.LocalSize,
                Name = this.Name,
                OldName = this.OldName,
                Owner = this.Owner,
                OwnerFullName = this.OwnerFullName,
                ProgressMax = this.ProgressMax,
                ProgressPosition = this.ProgressPosition,
                ServerLMT = this.ServerLMT,
                ServerCreationTime = this.ServerCreationTime,
                ServerSize = this.ServerSize,
                ShareID = this.ShareID,
                Status = this.Status,
                StorageName = this.StorageName,
                Type = this.Type,
                MD5Hash = this.MD5Hash,
                CheckedOutBy = this.CheckedOutBy,
                CheckedOutLock = this.CheckedOutLock,
                FileActivityAction = this.FileActivityAction
            };
            return file;

        }
    }
}
