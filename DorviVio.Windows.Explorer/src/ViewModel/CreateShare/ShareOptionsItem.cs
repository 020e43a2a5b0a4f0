/*
 * Holds the options for one share in the share-creation window and reports their validation errors
 * through INotifyDataErrorInfo. Validate and GetErrors apply the same two rules. Outside Edit
 * mode, an enabled expiry must be at least one hour from now. When the parent requires a download
 * count, RemainingDownloads must be at least 1. Both methods read the parent's Mode and
 * IsNumberOfDownloadRequired, so a parent must be set before either is called, while HasErrors is
 * taken from the parent rather than from these rules.
 */
namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    using System;
    using PostSharp.Patterns.Model;
    using PropertyChanged;
    using DorviVio.Windows.Common.EsShare2;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel;
    using DorviVio.Windows.Explorer.Resources;

    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ShareOptionsItem : INotifyDataErrorInfo
    {
        #region Private Fields
        private string message;
        private bool isNotifications;
        private NotificationState notificationState;
        private bool isNoExpiry;
        private bool isViewOnly;
        private UploadRequestStatus status;
        private bool isOtp;
        private DateTime expireAt;
        private int shareId;
        private DateTime minExpireAt;
        private DateTime maxExpireAt;
        private int numberOfDownload;
        private int remainingDownloads;
        private CreateShareWindowState parent;
        #endregion

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Validate and GetErrors dereference this parent without a null check; only HasErrors
        /// tolerates a null parent.
        /// </summary>
        public ShareOptionsItem(CreateShareWindowState parent)
        {
            fParent = parent;
            NotificationState = default(NotificationState);
        }

        #region Public Properties

        public string Message { get => message; set => message = value; }
        public bool IsNotifications { get => isNotifications; set => isNotifications = value; }
        public NotificationState NotificationState { get => notificationState; set => notificationState = value; }
        
        public bool IsNoExpiry { get => isNoExpiry; set => isNoExpiry = value; }
        /// <summary>
        /// This is an inverted view of the same field, so setting IsExpiry to true stores false in
        /// isNoExpiry, and the reverse.
        /// </summary>
        public bool IsExpiry { get => !IsNoExpiry; set => IsNoExpiry = !value; }
        public bool IsViewOnly { get => isViewOnly; set => isViewOnly = value; }
        public UploadRequestStatus Status { get => status; set => status = value; }
        public bool IsOtp { get => isOtp; set => isOtp = value; }
        public DateTime ExpireAt { get => expireAt; set => expireAt = value; }
        public int ShareId { get => shareId; set => shareId = value; }
        public DateTime MinExpireAt { get => minExpireAt; set => minExpireAt = value; }
        public DateTime MaxExpireAt { get => maxExpireAt; set => maxExpireAt = value; }
        public int NumberOfDownload { get => numberOfDownload; set => numberOfDownload = value; }

        /// <summary>
        /// Builds display text such as "/5" when NumberOfDownload is 5; both attributes exclude it
        /// from automatic change notification.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string NumberOfDownloadForUI => "/" + NumberOfDownload.ToString();
        public int RemainingDownloads { get => remainingDownloads; set => remainingDownloads = value; }

        /// <summary>
        /// The result comes from the whole parent state, so with no parent it reports false even
        /// when this item's own rules fail.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if (parent != null)
                    return parent.HasErrors;
                return false;
            }
        }

        #endregion

        #region Protected Properties
        protected CreateShareWindowState fParent
        {
            get => parent; set => parent = value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A copy with the same values (and type), for a recipient that keeps options of its own.
        /// </summary>
        public ShareOptionsItem Clone()
        {
            // The copy is shallow: it shares the parent reference and the ErrorsChanged delegate,
            // so handlers subscribed on the original also receive the clone's events.
            return (ShareOptionsItem)MemberwiseClone();
        }

        /// <summary>
        /// Raises ErrorsChanged for a single property and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void OnErrorsChanged(string propertyName)
        {
            if(ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when both rules pass, and it signals ExpireAt and RemainingDownloads
        /// either way so bound views query GetErrors again.
        /// </summary>
        public virtual bool Validate()
        {
            bool hasError = false;
            if (parent.Mode != CreateShareWindowMode.Edit)
            {
                // CompareTo below zero means earlier than now plus one hour; at 10:00, an expiry
                // of 10:59 fails and 11:00 passes.
                if (IsExpiry && ExpireAt.CompareTo(DateTime.Now.AddHours(1)) < 0)
                {
                    hasError = true;
                }
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(ExpireAt)));

            if (parent.IsNumberOfDownloadRequired && RemainingDownloads < 1)
            {
                hasError = true;
            }
            
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(RemainingDownloads)));

            return !hasError;
        }

        /// <summary>
        /// Returns an empty list for any other name, including null, so errors exist only for
        /// ExpireAt and RemainingDownloads.
        /// </summary>
        public virtual IEnumerable GetErrors(string propertyName)
        {
            List<string> errors = new List<string>();

            // Asking about IsExpiry reports ExpireAt as changed, so turning expiry on or off makes
            // the date be checked again.
            if (nameof(IsExpiry).Equals(propertyName))
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(ExpireAt)));
            }

            if (nameof(ExpireAt).Equals(propertyName))
            {
                if (parent.Mode != CreateShareWindowMode.Edit)
                {
                    if (IsExpiry && ExpireAt.CompareTo(DateTime.Now.AddHours(1)) < 0)
                    {
                        errors.Add(LocaleStrings.Instance.StringExpiresMustBeHourGreaterThanNow);
                    }
                }
            }

            if (nameof(RemainingDownloads).Equals(propertyName))
            {
                // A required count of 0 or any negative value is rejected.
                if (parent.IsNumberOfDownloadRequired && RemainingDownloads < 1)
                {
                    errors.Add(LocaleStrings.Instance.StringErrorValueMustBeGreaterZero);
                }
            }

            return errors;
        }
        
        #endregion
    }
}
