/*
 * Stores a proxy's type, address and credentials. Password holds the Base64 form of the password's
 * UTF-8 bytes, and PasswordDecrypted converts in both directions while XML serialization skips it.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Config
{
    public class ProxySettings
    {
        public SoapProxyType Type { get; set; }
        public string Url { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        [XmlIgnore] public string PasswordDecrypted { 
            get
            {
                if (!string.IsNullOrEmpty(Password))
                {
                    // A Password that is not valid Base64 makes this getter throw FormatException.
                    return Encoding.UTF8.GetString(Convert.FromBase64String(Password));
                }

                return "";
            }
            set
            {
                // For example, "hi" is stored as "aGk=". A null or empty value stores an empty
                // string.
                Password = string.IsNullOrEmpty(value) ? "" : Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            }
        }
    }
}
