/*
 * Describes the layout of an older configuration document with root element Configuration; its
 * attribute names the file Configuration.xml with IsEncrypted set. XmlSerializer writes the public
 * properties, and each is backed by a field whose initializer gives the value kept when that
 * element is missing from the file.
 */
using DorviVio.Windows.Common.Config;
using GalsaRio.Common.Config;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Config_v1
{
    [SerializerSettings("Configuration.xml", IsEncrypted = true)]
    [XmlRoot("Configuration")]
    public class Configuration_v1
    {
        ESConnection_v1 fDorviVio = new ESConnection_v1();
        List<ESSharepoint_v1> fSpSites = new List<ESSharepoint_v1>();
        List<StorageChangeInfo> fChangedSites = new List<StorageChangeInfo>();
        List<string> fZipExtensions = new List<string>();
        /// <summary>
        /// Starts true, so a file without an IsOnline element loads as online.
        /// </summary>
        bool fIsOnline = true;
        int fPartSize;
        DateTime fLastConfigRetirieval = DateTime.MinValue;
        bool fHomingDaysFirstRun = true;

        public int Version { get; set; }

        public ESConnection_v1 DorviVio
        {
            get => fDorviVio;
            set => fDorviVio = value;
        }

        /// <summary>
        /// Each list entry is written as an ESSharepoint element inside the SpSites element.
        /// </summary>
        [XmlArrayItem("ESSharepoint")]
        public List<ESSharepoint_v1> SpSites
        {
            get => fSpSites;
            set => fSpSites = value;
        }

        public List<string> ZipExtensions
        {
            get => fZipExtensions;
            set => fZipExtensions = value;
        }

        public bool IsOnline
        {
            get => fIsOnline;
            set => fIsOnline = value;
        }

        public int PartSize
        {
            get => fPartSize;
            set => fPartSize = value;
        }

        public bool HomingDaysFirstRun
        {
            get => fHomingDaysFirstRun;
            set => fHomingDaysFirstRun = value;
        }
    }
}
