/*
 * Models a provisioning policy that XmlSerializer reads from and writes to XML, with settings, a
 * URL and credential block, storages and drive categories. Load parses a document and normalizes
 * its storage names. Apply merges a second policy into this one: it overwrites scalar settings and
 * replaces list entries that share a key. ToString serializes the current state back to XML.
 * DrivePolicy_v0 is excluded from XML and is filled by Policy_v0.ToPolicy.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

namespace DorviVio.Windows.Common.Provision
{
    public class Policy
    {
        [XmlAttribute("type")]
        public PolicyType Type;

        [XmlAttribute("name")]
        public string Name;

        public Settings Settings;

        public DorviVio DorviVio;

        [XmlArrayItem("Storage")]
        public List<Storage> Storages;

        [XmlArrayItem("DriveCategory")]
        public List<DriveCategory> DriveCategories;

        [XmlIgnore]
        public DrivePolicy DrivePolicy_v0 { get; set; }

        /// <summary>
        /// Merges pol into this policy, and a null pol changes nothing. Scalar Settings fields are
        /// overwritten. Nested objects are created when missing and then updated field by field.
        /// List members are replaced by key.
        /// </summary>
        public void Apply(Policy pol)
        {
            if (pol == null)
            {
                return;
            }
            if (pol.Settings != null)
            {
                if (this.Settings == null)
                {
                    this.Settings = new Settings();
                }
                this.Settings.EnableSMS = pol.Settings.EnableSMS;
                this.Settings.UploadRequests = pol.Settings.UploadRequests;
                this.Settings.TLSProtocolForClientApps = pol.Settings.TLSProtocolForClientApps;
                this.Settings.ShareTermsAndConditions = pol.Settings.ShareTermsAndConditions;
                this.Settings.ShareFROTPLabel = pol.Settings.ShareFROTPLabel;

                if (pol.Settings.Passcode != null)
                {
                    if (this.Settings.Passcode == null)
                    {
                        this.Settings.Passcode = new Passcode();
                    }
                    this.Settings.Passcode.Enabled = pol.Settings.Passcode.Enabled;
                    this.Settings.Passcode.Length = pol.Settings.Passcode.Length;
                    this.Settings.Passcode.Value = pol.Settings.Passcode.Value;
                }
                if (pol.Settings.Storages != null)
                {
                    if (this.Settings.Storages == null)
                    {
                        this.Settings.Storages = new SettingsStorages();
                    }
                    this.Settings.Storages.Editable = pol.Settings.Storages.Editable;
                }
                if (pol.Settings.SupportedStorages != null)
                {
                    if (this.Settings.SupportedStorages == null)
                    {
                        this.Settings.SupportedStorages = new List<StorageProp>();
                    }
                    // Suppose this holds [A(type X), B(type Y)] and pol holds [C(type X)]. The
                    // result is [B, C], so a replaced entry moves to the end of the list. sp is
                    // added as the same object, not as a copy.
                    foreach (StorageProp sp in pol.Settings.SupportedStorages)
                    {
                        // Matches on StorageType.
                        this.Settings.SupportedStorages.RemoveAll(delegate (StorageProp s)
                        {
                            return s.StorageType == sp.StorageType;
                        });
                        this.Settings.SupportedStorages.Add(sp);
                    }
                }
            }
            if (pol.DorviVio != null)
            {
                // this.DorviVio and its URL are created when they are absent.
                if (this.DorviVio == null)
                {
                    this.DorviVio = new DorviVio();
                }
                if (pol.DorviVio.URL != null)
                {
                    if (this.DorviVio.URL == null)
                    {
                        this.DorviVio.URL = new Url();
                    }
                    this.DorviVio.URL.Editable = pol.DorviVio.URL.Editable;
                    this.DorviVio.URL.Value = pol.DorviVio.URL.Value;
                }
                // A null username or password in pol leaves the existing value in place. The URL
                // fields, by contrast, are overwritten whenever pol.DorviVio.URL exists.
                if (pol.DorviVio.Username != null)
                {
                    this.DorviVio.Username = pol.DorviVio.Username;
                }
                if (pol.DorviVio.Password != null)
                {
                    this.DorviVio.Password = pol.DorviVio.Password;
                }
            }
            // Storages are replaced by Name and added as new Storage copies. this.Storages must
            // already be non-null here, because this method never creates it.
            if (pol.Storages != null)
            {
                foreach (Storage ss in pol.Storages)
                {
                    this.Storages.RemoveAll(delegate (Storage s)
                    {
                        return s.Name == ss.Name;
                    });
                    this.Storages.Add(new Storage(ss));
                }
            }
        }

        public static Policy Load(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Policy));
            StringReader returnReader = new StringReader(xml);
            XmlTextReader readers = new XmlTextReader(returnReader);
            // A null resolver stops the reader from fetching external DTDs or entities that the
            // XML references.
            readers.XmlResolver = null;
            var policy = serializer.Deserialize(readers) as Policy;

            if (policy.Storages != null)
            {
                // Every storage name is replaced by the value that Constants.ValidateStorageName
                // returns for it.
                policy.Storages.ForEach(s => s.Name = Constants.ValidateStorageName(s.Name));
            }
            return policy;
        }

        public override string ToString()
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            StringWriter writer = new StringWriter();
            XmlTextWriter writers = new XmlTextWriter(writer);
            serializer.Serialize(writers, this);
            // Flush pushes buffered output into the StringWriter before its text is read. The
            // StringWriter's UTF-16 encoding determines the encoding named in the XML declaration.
            writers.Flush();
            return writer.ToString();
        }
    }
}
