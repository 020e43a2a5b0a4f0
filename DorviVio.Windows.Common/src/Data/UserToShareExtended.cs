/*
 * Adapts either a share user or a recipient record into one item for autocomplete suggestions,
 * adding a recipient type, group id and checked flag to the inherited user fields.
 */
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.Data
{
    /// <summary>
    /// Class used for autocomplete suggestions textbox.
    /// </summary>
    public class UserToShareExtended : UserToShare, AutoCompleteSourceItem
    {
        public new RecipientType RecipientType { get; set; }
        public int? GroupId { get; set; }
        public bool IsChecked { get; set; }

        public UserToShareExtended(UserToShare userToShare)
        {
            UserId = userToShare.UserId;
            Fullname = userToShare.Fullname;
            Email = userToShare.Email;
            Mobile = userToShare.Mobile;
            Username = userToShare.Username;
            IsExternal = userToShare.IsExternal;
        }

        /// <summary>
        /// For a recipient, its Name fills Fullname, Username and Name (which writes Fullname
        /// again), and IsExternal is true only for the ExternalUser recipient type.
        /// </summary>
        public UserToShareExtended(RecipientInfo recipInfo)
        {
            Email = recipInfo.Email;
            Fullname = recipInfo.Name;
            UserId = recipInfo.RecipientId;
            Username = recipInfo.Name;
            IsExternal = recipInfo.RecipientType == EsShare2.RecipientType.ExternalUser;
            Mobile = recipInfo.Mobile;
            Name = recipInfo.Name;
            RecipientType = recipInfo.RecipientType;
        }

        /// <summary>
        /// Name is an alias that reads and writes Fullname.
        /// </summary>
        public string Name { get => Fullname; set => Fullname = value; }

        public override string ToString()
        {
            return $"{Fullname} ({Email}, {Mobile})";
        }
    }
}
