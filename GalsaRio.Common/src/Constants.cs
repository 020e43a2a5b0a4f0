using System;
using System.IO;
using GalsaRio.Common.Helpers.DeviceId;

namespace GalsaRio.Common
{
    /// <summary>
    /// Application-wide names and paths; the paths are set from the command line at start-up.
    /// </summary>
    public static class Constants
    {
        public const string EXT_ESTEMP = ".estemp";
        public const string EXT_SIGNATURE = ".essig";
        public const string EXT_DELTA = ".esdelta";

        /// <summary>
        /// Shared-path link as Copy path makes it (as://server/id, the program's link scheme): the
        /// link id is the second-last group.
        /// </summary>
        public const string CMD_LINE_URL_REGEX_ESLINK = @"^(as://\S+?)/([0-9A-Fa-f]{8}-?[0-9A-Fa-f]{4}-?[0-9A-Fa-f]{4}-?[0-9A-Fa-f]{4}-?[0-9A-Fa-f]{12})(/\S*)?$";
        /// <summary>
        /// Web link in the program's link scheme (as://server/...): the command segment is the
        /// third-last group and the id the last.
        /// </summary>
        public const string CMD_LINE_URL_REGEX_WEB = @"^(as://\S+?)/(Storage(\?SharedStorageId=|/ShowSharedFiles/|/ShowSenderFiles/)|UploadRequest\?RequestId=)(\S+)$";

        public static string AppName = "MELNOLIX Share";
        /// <summary>
        /// Empty unless a profile folder is given on the command line.
        /// </summary>
        public static string ProfilePath;
        /// <summary>
        /// Folder of the settings files; always ends with a separator.
        /// </summary>
        public static string ConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName, "Config") + Path.DirectorySeparatorChar;
        public static string ProfileImagesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images");

        /// <summary>
        /// Set by the DeviceIdHelper constructor; the crypt helpers take their keys from it.
        /// </summary>
        public static DeviceIdHelper DeviceIdHelper;
    }
}
