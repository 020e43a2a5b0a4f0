/*
 * Carries an auth token, a secret token, and a tracking id with its time.
 */
using System;
namespace DorviVio.Windows.Common.Data
{
    public class ESAuth
    {
        public string Token { get; set; }
        public int TrackId { get; set; }
        public DateTime TrackTime { get; set; }
        public string SecretToken { get; set; }
    }
}
