/*
 * Holds application-wide constants and a few static helpers: product names and version strings,
 * the updates folder path, conflict-resolution verb names, update intervals, registry paths and
 * the characters stripped from storage names. Static fields are initialized in declaration order,
 * so APP_VERSION and ProductVersionTemplate are set before UserAgent reads them. ScreenFontScale
 * is set only through UpdateScreenFontScale and never reads as zero.
 */
using GalsaRio.Log;
using System;
using System.IO;
using System.Reflection;

namespace DorviVio.Windows.Common
{
    public static class Constants
    {
        public const string HOME_FOLDER_NAME = "MELNOLIX Share";
        public const string UPDATE_TEMP_DIR = "MELNOLIX Share Desktop Updates";
        /// <summary>
        /// GetEntryAssembly returns null when there is no managed entry point, and in that case the
        /// executing assembly's version is used.
        /// </summary>
        public static readonly Version APP_VERSION = (Assembly.GetEntryAssembly()?.GetName().Version
            ?? Assembly.GetExecutingAssembly().GetName().Version);

        public static string ProductVersionTemplate = "MELNOLIX Share Desktop v{0}";
        /// <summary>
        /// Computed once at type initialization, so assigning ProductVersionTemplate later does not
        /// change UserAgent.
        /// </summary>
        public static string UserAgent = string.Format(ProductVersionTemplate, APP_VERSION);

        public static string UpdatesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"Temp\\{UPDATE_TEMP_DIR}");

        // Options ConflictResolution Verbs
        public const string VERB_CONFLICT_PREFIX = "conflict_";
        public const string VERB_CONFLICT_KEEP_LOCAL = VERB_CONFLICT_PREFIX + "keeplocal";
        public const string VERB_CONFLICT_KEEP_SERVER = VERB_CONFLICT_PREFIX + "keepserver";
        public const string VERB_CONFLICT_KEEP_BOTH = VERB_CONFLICT_PREFIX + "keepboth";

        // Email separators
        public const string EMAIL_LIST_SEPARATORS = " \t\r\n;,";

        public const int NO_EXPIRY_DAYS = 30000; // This is 'forever' basically
        public const int MAX_HOMING_DAYS_TAMPER = 5;
        public static TimeSpan UPDATE_MAJOR_INTERVAL = TimeSpan.FromDays(1);
        public static TimeSpan UPDATE_MINOR_INTERVAL = TimeSpan.FromDays(7);
        public static TimeSpan UPDATE_EXPIRATION_INTERVAL = TimeSpan.FromDays(1);

        public static char[] INVALID_CHARS_FOR_STORAGE_NAME = new char[]{
        '\r', '\n', '\v', '\b', '\f', '\u001b', '\t', '\u005c', '/', ':', '*', '?', '"', '<', '>', '|',
    };

        private static float sScreenFontScale = 1.0f;

        /// <summary>
        /// Both accessors map zero to 1.0, so code that scales sizes by this value always gets a
        /// usable factor.
        /// </summary>
        public static float ScreenFontScale
        {
            get
            {
                if (sScreenFontScale == 0)
                {
                    return 1.0f;
                }

                return sScreenFontScale;
            }
            private set
            {
                sScreenFontScale = (value == 0) ? 1.0f : value;
            }
        }

        public static void UpdateScreenFontScale(System.Windows.Forms.Form frm)
        {

            frm.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            Logger.LogI("AutoScaleMode - {0}, AutoScaleDimensions - {1}", frm.AutoScaleMode.ToString(), frm.AutoScaleDimensions.ToString());

            // AutoScaleDimensions.Height is a float, so this is floating-point division. A height
            // of 144 gives 1.5, and a height of 0 is turned into 1.0 by the setter.
            Constants.ScreenFontScale = frm.AutoScaleDimensions.Height / 96;
            Logger.LogI("ScreenFontScale - {0}", Constants.ScreenFontScale);
        }

        public static string GetDorviVioFolderForHome(string homePath)
        {
            string path = homePath;
            // A separator is added only when missing, so "C:\Home" and "C:\Home\" both yield
            // "C:\Home\MELNOLIX Share".
            if (!path.EndsWith("\\")) { path += "\\"; }
            path += HOME_FOLDER_NAME;
            return path;
        }

        public const string MUTEX_NAME = "MELNOLIX ShareDesktop";
        public const string MAIN_WINDOW_NAME = "@@MELNOLIX ShareSyncWin@@";

        public const string REG_AUTOSTART_PATH = "SOFTWARE\\GalsaRio\\MELNOLIX Share Desktop\\";
        public const string REG_AUTOSTART_KEY = "AutoStart";

        // Outlook Protocol Security Registry Entries
        public const string REG_OUTLOOK_URL_TRUSTED_PATH = "Software\\Microsoft\\Office\\16.0\\Common\\Security\\Trusted Protocols\\All Applications\\as:\\";
        public const string REG_ES_PROTOCOL_IE11_PATH = "Software\\Microsoft\\Internet Explorer\\ProtocolExecute\\as\\";
        public const string REG_ES_PROTOCOL_IE11_NO_WARNING = "WarnOnOpen";

        public static string ValidateStorageName(string storageName)
        {
            // Splitting on every invalid character and joining with no separator removes those
            // characters, then Trim strips outer whitespace: " a/b:c " becomes "abc".
            return string.Join("", storageName.Split(INVALID_CHARS_FOR_STORAGE_NAME)).Trim();
        }
    }
}
