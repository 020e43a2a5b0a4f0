/*
 * Desktop and mobile intervals; Storage copies each only when above zero.
 */
namespace DorviVio.Windows.Common.Provision
{
    public class SyncInterval
    {

        public int Desktop;

        public int Mobile;
    }
}
