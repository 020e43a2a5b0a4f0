/*
 * Holds a URL entry, a username and a password, which policy merges copy field by field.
 */
namespace DorviVio.Windows.Common.Provision
{
    public class DorviVio
    {
        public Url URL;

        public string Username;

        public string Password;
    }
}
