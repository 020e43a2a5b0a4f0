/*
 * Holds a username with the current and old passwords as settable strings.
 */
namespace DorviVio.Desktop.ApiClient.OpenApi.Model
{
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string OldPassword { get; set; }
    }
}
