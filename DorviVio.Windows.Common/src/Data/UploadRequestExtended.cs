/*
 * Wraps upload requests from several source shapes in one UploadRequest subclass that adds a
 * grouping character, cache state, save path, redownload flag and drive name. Each constructor
 * copies the fields of one source type and derives GroupChar from the upper-cased first character
 * of Session. The parameterless constructor fills placeholder values instead. Three comparers let
 * callers deduplicate or match these requests by session, recipient name or path.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.EsShare;
using System;
using System.Collections.Generic;

namespace DorviVio.Windows.Common.Data
{

    public class UploadRequestExtended : UploadRequest
    {
        private char fGroupChar;
        private bool fIsCached;
        private string fSavePath = string.Empty;
        private bool fRedownload;

        /// <summary>
        /// GroupChar is set by every constructor from Session; for a session "abc" it becomes 'A'.
        /// </summary>
        public char GroupChar { get => fGroupChar; set => fGroupChar = value; }
        public bool IsCached { get => fIsCached; set => fIsCached = value; }
        public string SavePath { get => fSavePath; set => fSavePath = value; }
        public bool Redownload { get => fRedownload; set => fRedownload = value; }
        public string DriveName { get; set; }

        public UploadRequestExtended()
        {
            // -1 marks FileSize, NumberOfUpload and RequestId as unset, and DateTime.MinValue does
            // the same for both dates.
            CreatedAt = DateTime.MinValue;
            ExpireAt = DateTime.MinValue;
            FileExtensions = string.Empty;
            FileSize = -1;
            // GroupChar takes the upper-cased first character of Session as it stands at this
            // point, or '\0' when Session is null or empty.
            GroupChar = !string.IsNullOrEmpty(Session) ? Session.ToUpper()[0] : '\0';
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            guid = Guid.Empty;
            NotificationState = NotificationState.DoNotSend;
            NumberOfUpload = -1;
            Path = string.Empty;
            RecipientEmail = string.Empty;
            RecipientMobile = string.Empty;
            RecipientName = string.Empty;
            RequestId = -1;
            Session = string.Empty;
        }

        public UploadRequestExtended(UploadRequest req)
        {
            CreatedAt = req.CreatedAt;
            ExpireAt = req.ExpireAt;
            NoExpiry = req.NoExpiry;
            FileExtensions = req.FileExtensions;
            FileSize = req.FileSize;
            // Requires a non-empty Session: an empty string makes the index throw, and a null one
            // throws on ToUpper.
            GroupChar = req.Session.ToUpper()[0];
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            guid = req.guid;
            NotificationState = req.NotificationState;
            NumberOfUpload = req.NumberOfUpload;
            Path = req.Path;
            RecipientEmail = req.RecipientEmail;
            RecipientMobile = req.RecipientMobile;
            RecipientName = req.RecipientName;
            RequestId = req.RequestId;
            Session = req.Session;
            Status = req.Status;
            TotalFiles = req.TotalFiles;
        }

        /// <summary>
        /// Builds from the EsShare2 request shape; NotificationState and Status are converted by
        /// numeric cast, so the two enum types must keep matching values, and DriveName is copied
        /// only in this constructor.
        /// </summary>
        public UploadRequestExtended(DorviVio.Windows.Common.EsShare2.UploadRequest req)
        {
            CreatedAt = req.CreatedAt;
            ExpireAt = req.ExpireAt;
            NoExpiry = req.NoExpiry;
            FileExtensions = req.FileExtensions;
            FileSize = req.FileSize;
            GroupChar = req.Session.ToUpper()[0];
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            guid = req.guid;
            NotificationState = (NotificationState)req.NotificationState;
            NumberOfUpload = req.NumberOfUpload;
            Path = req.Path;
            RecipientEmail = req.RecipientEmail;
            RecipientMobile = req.RecipientMobile;
            RecipientName = req.RecipientName;
            RequestId = req.RequestId;
            Session = req.Session;
            Status = (UploadRequestStatus)req.Status;
            TotalFiles = req.TotalFiles;
            DriveName = req.DriveName;
        }

        /// <summary>
        /// Copies the request but replaces its Path with newPath.
        /// </summary>
        public UploadRequestExtended(UploadRequest req, string newPath)
        {
            CreatedAt = req.CreatedAt;
            ExpireAt = req.ExpireAt;
            FileExtensions = req.FileExtensions;
            FileSize = req.FileSize;
            GroupChar = req.Session.ToUpper()[0];
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            guid = req.guid;
            NotificationState = req.NotificationState;
            NumberOfUpload = req.NumberOfUpload;
            Path = newPath;
            RecipientEmail = req.RecipientEmail;
            RecipientMobile = req.RecipientMobile;
            RecipientName = req.RecipientName;
            RequestId = req.RequestId;
            Session = req.Session;
            Status = req.Status;
        }

        /// <summary>
        /// Maps the OpenApi client model; ExpireAt falls back to DateTime.MinValue when the model
        /// has none, and Recipient must be non-null because its Email, Mobile and Name are read
        /// directly.
        /// </summary>
        public UploadRequestExtended(UploadRequestModel req)
        {
            CreatedAt = req.CreatedAt.DateTime;
            ExpireAt = req.ExpireAt?.DateTime ?? DateTime.MinValue;
            NoExpiry = req.NoExpiry;
            FileExtensions = req.FileExtensions;
            FileSize = req.FileSize;
            GroupChar = req.Session.ToUpper()[0];
            IsCached = false;
            SavePath = string.Empty;
            Redownload = false;
            // DoNotSend and FileCamera map to their namesakes; every other model value becomes
            // SMS.
            NotificationState = req.NotificationState == UploadRequestModelNotificationState.DoNotSend ? NotificationState.DoNotSend : req.NotificationState == UploadRequestModelNotificationState.FileCamera ? NotificationState.FileCamera : NotificationState.SMS;
            NumberOfUpload = req.NumberOfUpload;
            Path = req.Url;
            RecipientEmail = req.Recipient.Email;
            RecipientMobile = req.Recipient.Mobile;
            RecipientName = req.Recipient.Name;
            RequestId = req.Id;
            Session = req.Session;
            // Only Active maps to NEW; any other model status becomes OLD.
            Status = req.Status == UploadRequestModelStatus.Active ? UploadRequestStatus.NEW : UploadRequestStatus.OLD;
            TotalFiles = req.TotalFiles;
        }
    }

    public class ItemComparerUploadRequest : IEqualityComparer<UploadRequestExtended>
    {
        /// <summary>
        /// Two requests match when their Sessions are equal after lower-casing, so "AbC" and "abc"
        /// match; GetHashCode lowers the same way, which keeps hash lookups consistent with Equals.
        /// </summary>
        public bool Equals(UploadRequestExtended file1, UploadRequestExtended file2)
        {
            return file1.Session.ToLower().Equals(file2.Session.ToLower());
        }

        public int GetHashCode(UploadRequestExtended item)
        {
            return item.Session.ToLower().GetHashCode();
        }
    }

    public class ItemComparerByRecipientName : IEqualityComparer<UploadRequestExtended>
    {
        public bool Equals(UploadRequestExtended file1, UploadRequestExtended file2)
        {
            // Uses a case-sensitive ordinal comparison, so "Ann" and "ann" are different
            // recipients.
            return file1.RecipientName.Equals(file2.RecipientName);
        }

        public int GetHashCode(UploadRequestExtended item)
        {
            return item.RecipientName.GetHashCode();
        }
    }

    public class ItemComparerByPath : IEqualityComparer<UploadRequestExtended>
    {
        public bool Equals(UploadRequestExtended file1, UploadRequestExtended file2)
        {
            return file1.Path.Equals(file2.Path, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Like Equals, this hash ignores case, so "A" and "a" compare equal and hash alike.
        /// This keeps hash-based lookups such as Distinct consistent.
        /// </summary>
        public int GetHashCode(UploadRequestExtended item)
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(item.Path);
        }
    }
}
