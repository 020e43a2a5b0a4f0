/*
 * Derives a per-device identity and, from it, the AES key and IV that the crypt classes use.
 * GetDeviceSerial builds a serial from the first processor ID and the C: volume serial, falling
 * back to VM_CPUID on virtual machines or empty IDs, and caches it in a static. With registry IDs
 * enabled, the constructor stores a random ID and token under HKEY_CURRENT_USER, encrypted with a
 * key and IV merged from that serial. GetDeviceUniqueId later decrypts them and merges each with
 * the serial again to the requested lengths. The constructor also registers the instance in
 * Constants.DeviceIdHelper, where the crypt classes fetch it.
 */
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using GalsaRio.Common.Crypt;
using GalsaRio.Log;

namespace GalsaRio.Common.Helpers.DeviceId
{
    public class DeviceIdHelper
    {
        private const string VM_SERIAL = "VM1234567890";
        private const string VM_CPUID = "VCPU012345678900";

        private static readonly Guid sEsClassesId = new Guid("{A0BA4A75-2242-4042-AD8E-9D3D763B3F08}");
        private static readonly string sEsClassesPath = String.Format("Software\\Classes\\CLSID\\{0:B}\\InprocServer32\\1.0.0.0", sEsClassesId);
        private static readonly string sEsValueIdName = "";
        private static readonly string sEsValueTokenName = "PublicKeyToken";
        
        /// <summary>
        /// Both caches are static, so the first computed values hold for every instance and for the
        /// rest of the process.
        /// </summary>
        private static string? sDeviceId = null;
        private static bool? sIsRunOnVM = null;
        public bool IsUseExtendedSerial { get; set; }
        public bool IsUseRegistryUniqueId { get; set; }

        /// <summary>
        /// Constructing an instance replaces any earlier one in Constants.DeviceIdHelper. With
        /// isUseRegistryUniqueId it also ensures the registry values exist before any key is
        /// requested.
        /// </summary>
        public DeviceIdHelper(bool isUseExtendedSerial = false, bool isUseRegistryUniqueId = false)
        {
            IsUseExtendedSerial = isUseExtendedSerial;
            IsUseRegistryUniqueId = isUseRegistryUniqueId;
            if (IsUseRegistryUniqueId)
            {
                CheckCreateDeviceUniqueId();
            }
            Constants.DeviceIdHelper = this;            
        }

        /// <summary>
        /// Opens the key writable, creating it if absent. It writes new values only when either
        /// stored value is missing or empty, and leaves existing values as they are.
        /// </summary>
        private void CheckCreateDeviceUniqueId() //in registry
        {
            RegistryKey? key = Registry.CurrentUser.OpenSubKey(sEsClassesPath, true);  //HKEY_CURRENT_USER\Software\Classes\CLSID\{A0BA4A75-2242-4042-AD8E-9D3D763B3F08}\InprocServer32\1.0.0.0
            if (key == null) //doesn't exist
            {
                key = Registry.CurrentUser.CreateSubKey(sEsClassesPath);
            }
            var idName = (string?)key.GetValue(sEsValueIdName, "");
            var token = (string?)key.GetValue(sEsValueTokenName, "");
            bool result = (!String.IsNullOrEmpty(idName) && !String.IsNullOrEmpty(token));
            if (!result) //doesn't exist or incorrect
            {
                // Same as calling GetDeviceSerial, which returns the cached serial once it has
                // been computed.
                string devId = sDeviceId ?? GetDeviceSerial();
                Logger.Info("###### Creating device unique ID, deviceId - {0}", devId);
                // Both key32 and iv16 come from the serial merged with itself, so they can only be
                // rebuilt from the same serial.
                string key32 = MergeStrings(devId, devId, 32);
                string iv16 = MergeStrings(devId, devId, 16);

                // The ID is 32 hex digits from a new GUID, and the token is 32 hex digits from an
                // MD5 hash of another new GUID.
                string id = Guid.NewGuid().ToString("N");
                string oneTrueBadThing = String.Join("", (new MD5CryptoServiceProvider()).ComputeHash(Guid.NewGuid().ToByteArray()).ToList().ConvertAll(b => b.ToString("X2")));
                // Stored form is Base64 of the UTF-8 bytes of the "***"-prefixed AES output;
                // GetDeviceUniqueId undoes these layers in reverse order.
                id = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Aes256Crypt.EncryptString(id, key32, iv16)));
                oneTrueBadThing = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Aes256Crypt.EncryptString(oneTrueBadThing, key32, iv16)));
                key.SetValue(sEsValueIdName, id, RegistryValueKind.String);
                key.SetValue(sEsValueTokenName, oneTrueBadThing, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// kl and ivl are the requested lengths of key and IV. It returns true whenever it returns;
        /// with registry IDs enabled and a value missing or empty, it throws
        /// ArgumentOutOfRangeException instead.
        /// </summary>
        public bool GetDeviceUniqueId(out string key, out string IV, int kl, int ivl)
        {
            if (IsUseRegistryUniqueId)
            {
                RegistryKey? rk = Registry.CurrentUser.OpenSubKey(sEsClassesPath, true);  //HKEY_CURRENT_USER\Software\Classes\CLSID\{A0BA4A75-2242-4042-AD8E-9D3D763B3F08}\InprocServer32\1.0.0.0
                if (rk == null) //doesn't exist
                {
                    // Creating the key here leaves both values empty, which leads to the exception
                    // below.
                    rk = Registry.CurrentUser.CreateSubKey(sEsClassesPath);
                }
                key = (string?)rk.GetValue(sEsValueIdName, "") ?? "";
                IV = (string?)rk.GetValue(sEsValueTokenName, "") ?? "";
                bool result = (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(IV));
                if (result)
                {
                    string devId = sDeviceId ?? GetDeviceSerial();
                    string key32 = MergeStrings(devId, devId, 32);
                    string iv16 = MergeStrings(devId, devId, 16);
                    // If the serial has changed since the values were written, decryption fails.
                    // DecryptString then returns its input, the prefixed ciphertext, which is
                    // merged instead.
                    key = Aes256Crypt.DecryptString(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(key)), key32, iv16); ;
                    IV = Aes256Crypt.DecryptString(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(IV)), key32, iv16);
                    // Merging with the serial again stretches or trims each value to the requested
                    // length, such as 32 and 16 for the AES callers.
                    key = MergeStrings(key, devId, kl);
                    IV = MergeStrings(IV, devId, ivl);
                }
                else
                    throw new ArgumentOutOfRangeException("GetDeviceUniqueId");
            }
            else
            {
                // Without registry IDs, fixed strings of 32 and 16 characters are returned,
                // whatever kl and ivl ask for.
                key = "12345678901234567890123456789012";
                IV = "1234567890123456";
            }

            return true;
        }

        /// <summary>
        /// Deterministically mixes two non-empty strings into exactly length characters. It
        /// interleaves their chars, pads with a counting sequence if the result is short, then
        /// rewrites the bytes in fixed passes that add and subtract the inputs' char codes. Byte
        /// arithmetic wraps modulo 256 and ASCII decoding yields one char per byte, so the result
        /// always has length chars. Any failure is rethrown wrapped in an Exception with an empty
        /// message.
        /// </summary>
        private string MergeStrings(string id1, string id2, int length)
        {
            if (String.IsNullOrEmpty(id1))
            {
               throw new ArgumentException("Parameter 'id1' cannot be empty!");
            }
            if (String.IsNullOrEmpty(id2))
            {
                throw new ArgumentException("Parameter 'id2' cannot be empty!");
            }
            if (length < 1)
            {
               throw new ArgumentException("Parameter 'length' must positive and > 0!");
            }
            
            try
            {
                string merged = ""; 
                // Takes one char from each string per step until length is reached or both strings
                // are exhausted; for example, "AB" and "XY" give "AXBY".
                for (int i = 0, j = 0; merged.Length < length && (i < id1.Length || j < id2.Length); ++i, ++j)
                {
                    if (i < id1.Length) merged += id1[i];
                    if ((merged.Length < length) && (j < id2.Length)) merged += id2[j];
                }
                // A short result gets 1, 2, 3 and so on appended, and then the last length chars
                // are kept; for example, "AXBY" with length 6 becomes "AXBY12". When a multi-digit
                // number overshoots, the leading chars are dropped.
                if (merged.Length < length)
                {
                    for (int i = 1; ; ++i)
                    {
                        merged += i;                        
                        if (merged.Length >= length) break;
                    }
                    merged = merged.Substring(merged.Length - length);
                }                            
                // ASCII encoding turns every char, even one outside its range, into one byte, so
                // the array length equals length and the passes below stay in bounds.
                byte[] bytes = Encoding.ASCII.GetBytes(merged);
                for (int i = 0; i < length; ++i) bytes[i] += 1;
                for (int i = 0; i < length; i += 2) bytes[i] -= 2;
                // Passes that read id1 or id2 stop at the shorter of length and that string. The
                // final two passes add sampled chars of the whole strings to every second or every
                // third byte.
                for (int i = 0; (i < length && i < id2.Length); ++i) bytes[i] = (byte)((bytes[i] * 2) + (int)id2[i]);
                for (int i = 0; (i < length && i < id1.Length); i+=2) bytes[i] = (byte)((bytes[i] * 2) - (int)id1[i]);
                for (int i = 0; i < length; i += 3) bytes[i] += 7;
                for (int i = 0; (i < length && i < id1.Length && i < id2.Length); ++i) bytes[i] = (byte)((bytes[i] * 2) - (int)id1[i] - (int)id2[i]);
                for (int i = 0; i < length; i += 2) for (int j = 0; j < id1.Length; j += 3) bytes[i] += (byte)id1[j];
                for (int i = 0; i < length; i += 3) for (int j = 0; j < id2.Length; j += 2) bytes[i] += (byte)id2[j];
                return Encoding.ASCII.GetString(bytes);
            }
            catch (Exception ex)
            {
                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// Computed once per process; later calls, on any instance, return the cached value.
        /// </summary>
        public string GetDeviceSerial()
        {
            if (sDeviceId is null)
            {
                Logger.Info("$$$$$$$$$$ Getting device unique Id");

                string cpuInfo = string.Empty;
                // WMI failures are ignored and leave cpuInfo empty, which triggers the VM_CPUID
                // fallback below.
                try
                {
                    var mc = new ManagementClass("win32_processor");
                    var moc = mc.GetInstances();
                    // Only the first processor's ID is used.
                    foreach (var mo in moc)
                    {
                        cpuInfo = mo.Properties["processorID"].Value?.ToString();
                        break;
                    }
                    Logger.Info("$$$$$$$$$$ CpuInfo - {0}", cpuInfo);
                }
                catch { }
                // An ID that is empty or made only of zeros counts as empty, and so does any
                // virtual machine; both get VM_CPUID.
                bool isEmpty = string.IsNullOrEmpty(cpuInfo?.Trim('0')) || IsRunOnVM();
                if (isEmpty)
                {
                    cpuInfo = VM_CPUID;
                }

                string volumeSerial = string.Empty;
                // Only drive C: is queried; on failure the volume part stays empty.
                try
                {
                    string driveLetter = "C";
                    var disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + driveLetter + ":\"");
                    disk.Get();
                    volumeSerial = disk["VolumeSerialNumber"].ToString();
                    Logger.Info("$$$$$$$$$$ volumeSerial - {0}", volumeSerial);
                }
                catch { }

                // For example, a processor ID P and volume serial V give "DPV", plus "_" and the
                // machine name when IsUseExtendedSerial is set.
                var deviceSerial = "D" + cpuInfo + volumeSerial;

                sDeviceId = deviceSerial;
                // IsUseExtendedSerial only matters on the first computation, since the result is
                // then cached for all instances.
                if (IsUseExtendedSerial)
                {
                    sDeviceId += "_" + Environment.MachineName;
                }
            }
            Logger.Info("$$$$$$$$$$ deviceSerial - {0}", sDeviceId);

            return sDeviceId;
        }

        /// <summary>
        /// Detection runs at most once per process, on the first call.
        /// </summary>
        public bool IsRunOnVM()
        {
            if (sIsRunOnVM is null)
            {
                sIsRunOnVM = DetectIsRunOnVM();
            }
            return sIsRunOnVM.Value;
        }

        /// <summary>
        /// Checks each Win32_ComputerSystem entry and returns true at the first one that looks
        /// virtual. WMI exceptions here propagate to the caller, including GetDeviceSerial.
        /// </summary>
        private bool DetectIsRunOnVM()
        {
            using (var searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
            using (var items = searcher.Get())
            {
                foreach (var item in items)
                {
                    string manufacturer = (item["Manufacturer"]?.ToString() ?? "").ToLower();  //aka CSManufacturer
                    string model = item["Model"]?.ToString() ?? ""; //aka CSModel
                    string name = item["Name"]?.ToString() ?? "";   //aka CSName
                    Logger.Info("Manufacturer - " + manufacturer + ", Model - " + model + ", Name - " + name);

                    // Manufacturer is lowercased before comparison, while model is matched against
                    // VIRTUAL in upper case and against VirtualBox exactly.
                    if (   ((manufacturer == "microsoft corporation") && model.ToUpperInvariant().Contains("VIRTUAL"))
                        || (manufacturer.Contains("vmware") || manufacturer.Contains("parallels") || model == "VirtualBox"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive comparison with VM_SERIAL under the current culture; a null serial
        /// gives false.
        /// </summary>
        public bool IsSerialVM(string deviceSerial)
        {
            return deviceSerial?.Equals(VM_SERIAL, StringComparison.CurrentCultureIgnoreCase) ?? false;
        }

        public Version GetOSVersion()
        {
            return System.Environment.OSVersion.Version;
        }
    }
}
