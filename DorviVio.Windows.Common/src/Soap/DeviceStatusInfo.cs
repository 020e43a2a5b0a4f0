/*
 * Holds a share login status and a device status with display strings, and packs both statuses
 * into one int.
 */
using DorviVio.Windows.Common.EsAD2;
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.Soap
{
    public class DeviceStatusInfo
    {
        public DeviceStatusInfo()
        {
            LoginStatus = ShareLoginStatus.Unknown;
            DeviceStatus = DeviceStatus.Unknown;
            Value = "";
            Title = "";
        }

        public ShareLoginStatus LoginStatus { get; set; }
        public DeviceStatus DeviceStatus { get; set; }
        public string Value { get; set; }
        public string Title { get; set; }

        public int LoginAndDeviceStatus
        {
            get
            {
                // Login status sits in the low 16 bits, device status above them; e.g. login 2 and
                // device 3 give 2 + (3 << 16) = 196610, and setting 196610 reads back 2 and 3.
                return ((int) LoginStatus) + (((int) DeviceStatus) << 16);
            }

            set
            {
                LoginStatus = (ShareLoginStatus) (value & 0xFFFF);
                DeviceStatus = (DeviceStatus) (value >> 16);
            }
        }
    }
}
