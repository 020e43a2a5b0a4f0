using System.Collections.Generic;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// Carries the updated list of users to share with.
    /// </summary>
    public class UpdateUsersToShareMessage
    {
        public List<UserToShareExtended> UsersToShare { get; set; }
    }
}
