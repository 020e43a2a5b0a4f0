/*
 * Groups the provider id, client key, token, login URL and success URL for an OAuth login.
 */
namespace DorviVio.Windows.Common.Data
{
    public class OauthLoginInfo
    {
        public string ProviderId { get; set; }
        public string ClientKey { get; set; }
        public string Token { get; set; }
        public string LoginUrl { get; set; }
        public string SuccessUrl { get; set; }
    }
}
