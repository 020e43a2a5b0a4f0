/*
 * Class-only attribute that names a settings file and carries flags for encryption, backup count,
 * preconfiguration and application-folder placement.
 */
using System;

namespace GalsaRio.Common.Config
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializerSettingsAttribute : Attribute
    {        
        public string FileName { get; private set; }

        public bool IsEncrypted { get; set; }        
        public int BackupCount { get; set; }
        public bool IsPreConfigurable { get; set; }

        public bool IsApplicationFolder { get; set; }   

        /// <summary>
        /// Defaults are not encrypted, a BackupCount of 3 and not in the application folder, and
        /// IsPreConfigurable stays false.
        /// </summary>
        public SerializerSettingsAttribute(string FileName)
        {
            this.FileName = FileName;
            IsEncrypted = false;
            BackupCount = 3;
            IsApplicationFolder = false;
        }
    }
}
