using System;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Soap;
using System.Text.RegularExpressions;

namespace DorviVio.Windows.Common.Soap13
{
    public class ApiDrivesProvider : IApiDrivesProvider
    {
        private readonly Dictionary<string, StorageInfo> _drives = new Dictionary<string, StorageInfo>();

        public void AddStorage(StorageInfo storageInfo)
        {
            if (storageInfo == null)
                throw new ArgumentException("storageInfo");

            // Adding a storage whose name is already present replaces the old entry, so Add never
            // sees a duplicate key.
            if (_drives.ContainsKey(storageInfo.Name))
                _drives.Remove(storageInfo.Name);

            _drives.Add(storageInfo.Name, storageInfo);
        }

        public void RemoveAllStorages()
        {
            _drives.Clear();
        }

        public void RemoveStorage(string storageName)
        {
            if (storageName == null)
                throw new ArgumentException("storageName");

            // An unknown name is ignored, because Dictionary.Remove just returns false.
            _drives.Remove(storageName);
        }

        public string GetDriveId(string driveName)
        {
            if (_drives.ContainsKey(driveName))
                return _drives[driveName].DriveId.ToString();
            throw new ArgumentException("Unknown drive - " + driveName + " !", "driveName");
        }

        public StorageInfo GetDriveById(string driveId)
        {
            // A string that isn't a GUID makes the Guid constructor throw before any search.
            // Otherwise the first stored value with that DriveId is returned.
            Guid dId = new Guid(driveId);
            var storage = _drives.Values.ToList().Find(d => d.DriveId == dId);
            if (storage != null)
            {
                return storage;
            }
            throw new ArgumentException("DriveId not exist - " + driveId + " !", "driveId");
        }

        /// <summary>
        /// The item's folder relative to the drive url. Example: name "a.txt", url
        /// "/docs/a.txt", drive url "/" gives dir "/docs", then location "/docs"; with drive url
        /// "/team", url "/team/docs/a.txt" gives "/docs". If the url doesn't end with the name,
        /// the whole url is cut instead.
        /// </summary>
        public static string GetItemLocation(string itemName, string itemUrl, Guid driveId, string driveUrl)
        {
            string location = "";
            string fileDir = itemUrl;
            if (fileDir.EndsWith(itemName))
            {
                fileDir = fileDir.Substring(0, fileDir.Length - itemName.Length).TrimEnd('/');
            }
            // Only the length of driveUrl is compared. With driveUrl "/" and url "/a.txt", the dir
            // is "", which is not longer than 1, so the location stays "". For "/" one character
            // fewer is cut, so the leading slash remains.
            if (!String.IsNullOrEmpty(driveUrl) && fileDir.Length > driveUrl.Length)
            {
                int l = driveUrl.Length;
                if (driveUrl == "/")
                    l--;
                location = fileDir.Substring(l);
            }
            return location;
        }

        public static string GetServerPath(string fileUrl)
        {
            string ret = fileUrl;
            // Matches a 36-character GUID, a colon and an optional "//" at the start. For example,
            // "<guid>:///docs/a.txt", as the handlers build it, becomes "/docs/a.txt". Strings
            // without that prefix come back unchanged.
            Match m = Regex.Match(fileUrl, @"^[0-9A-Fa-f]{8}-([0-9A-Fa-f]{4}-){3}[0-9A-Fa-f]{12}:(//)?");
            if (m.Success)
            {
                ret = fileUrl.Substring(m.Length);
            }
            return ret;
        }

        public static string GetDriveIdFromUrl(string fileUrl)
        {
            string ret = fileUrl;
            Match m = Regex.Match(fileUrl, @"^[0-9A-Fa-f]{8}-([0-9A-Fa-f]{4}-){3}[0-9A-Fa-f]{12}:(//)?");
            if (m.Success)
            {
                // 36 is the length of the GUID text matched above, so only the ID is returned.
                // Without a prefix, the whole input is returned.
                ret = fileUrl.Substring(0, 36);
            }
            return ret;
        }
    }
}
