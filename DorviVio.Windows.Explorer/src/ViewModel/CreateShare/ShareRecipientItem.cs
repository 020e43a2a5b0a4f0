using System.Collections.Generic;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    /// <summary>
    /// PostSharp raises PropertyChanged when User, Options or RecipientsCache is reassigned;
    /// changes made inside the cached list itself are not announced.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ShareRecipientItem
    {
        /// <summary>
        /// The user.
        /// </summary>
        public UserItem User { get; set; }

        /// <summary>
        /// The share recipient options.
        /// </summary>
        public ShareOptionsItem Options { get; set; }

        /// <summary>
        /// Gets the recipients cache.
        /// </summary>
        /// <value>The recipients cache.</value>
        public List<UserToShareExtended> RecipientsCache { get; set; }

        /// <summary>
        /// Set once a resend of this recipient's e-mail has finished (successful or not).
        /// </summary>
        public bool IsEmailResent { get; private set; }

        public void NotifyEmailResent()
        {
            IsEmailResent = true;
        }
    }
}
