/*
 * Wraps a StorageVersionInfo with a display size string and notes, copying the version fields from
 * a source record.
 */
using System;
using DorviVio.Windows.Common.EsMobile;

namespace DorviVio.Windows.Common.Data
{
    public class StorageVersionInfoExtended : StorageVersionInfo
    {
        private string fRealSize = string.Empty;
        public string RealSize
        {
            get { return fRealSize; }
            set { fRealSize = value; }
        }

        private string fNotes = string.Empty;
        public string Notes
        {
            get => fNotes;
            set => fNotes = value;
        }

        public StorageVersionInfoExtended(StorageVersionInfo item)
        {
            Size = item.Size;
            Version = item.Version;
            Owner = item.Owner;
            // RealSize is reset to empty rather than derived from Size.
            RealSize = string.Empty;
            FullPath = item.FullPath;
            Created = item.Created;
            Modified = item.Modified;
            // A null Notes from item replaces the empty default, since the setter stores the value
            // as given.
            Notes = item.Notes;
        }
    }
}
