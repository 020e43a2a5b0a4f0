/*
 * Holds a username, password and previous password as plain strings.
 */
namespace DorviVio.Windows.Common.Data
{
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string OldPassword { get; set; }
    }
}
