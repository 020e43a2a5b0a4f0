/*
 * Holds debug and feature switches as plain properties, plus one check that decides whether a file
 * belongs to the media player. That check reads a semicolon- or comma-separated extension list,
 * and it only applies while IsMediaPlayerEnabled is set.
 */
using System;
using System.IO;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace DorviVio.Windows.Common.Config
{
    public class DebugSettings
    {
        public string SystemName { get; set; }
        public bool IsShowCopyPath { get; set; }
        public bool IsShowShareFiles { get; set; }
        public bool IsShowErrorsInFA { get; set; }
        public string ESWSv13Url { get; set; }
        public bool IsMediaPlayerEnabled { get; set; }
        public string MediaPlayerExtensions { get; set; }

        /// <summary>
        /// Entries are not trimmed, so ".mp4; .avi" gives ".mp4" and " .avi". A null or empty list
        /// gives one empty entry, and that entry matches file names that have no extension.
        /// </summary>
        public string[] MediaPlayerExtensionsArray => (MediaPlayerExtensions ?? "").Split(';', ',');

        public bool IsMediaPlayerFile(string fileName)
        {
            if (IsMediaPlayerEnabled)
            {
                var extensions = MediaPlayerExtensionsArray.ToList().ConvertAll(s => s.ToLower());
                // Both sides are lowered, so matching ignores case. Path.GetExtension keeps the
                // leading dot, so list entries need the dot too.
                return extensions.Contains(Path.GetExtension(fileName).ToLower());
            }
            return false;
        }

        public int? UpdateChannelId { get; set; }
        public bool IsUseFilesCache { get; set; }
        public bool IsLoggingAllFSW { get; set; }

        public bool IsUserBackupEnabled { get; set; }
    }
}
