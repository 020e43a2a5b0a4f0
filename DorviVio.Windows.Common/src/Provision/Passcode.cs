/*
 * Holds a passcode on/off flag, the required length and the value.
 */
namespace DorviVio.Windows.Common.Provision
{
    public class Passcode
    {
        public bool Enabled;

        public int Length;

        public string Value;
    }
}
