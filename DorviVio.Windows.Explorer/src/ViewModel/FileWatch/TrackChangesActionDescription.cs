/*
 * Holds the display text for a track-changes action or change type, kept separately for folders
 * and for files. Each description property falls back to the enum value's name until text is
 * assigned to it.
 */
using System;
using DorviVio.Windows.Common.EsTrackChanges;

namespace DorviVio.Windows.Explorer.ViewModel.FileWatch
{
    class TrackChangesActionDescription
    {
        public TrackChangesItemAction Action { get; set; }
        public bool IsFile { get; set; }

        string descriptionFolder;
        public string DescriptionFolder 
        {
            // Only null triggers the fallback, so an empty string shows empty text rather than the
            // enum name, and assigning null brings the fallback back.
            get => descriptionFolder ?? Action.ToString();
            set => descriptionFolder = value;
        }
        string descriptionFile;
        public string DescriptionFile
        {
            get => descriptionFile ?? Action.ToString();
            set => descriptionFile = value;
        }
    }

    class TrackChangesTypeDescription
    {

        public TrackChangesType Type { get; set; }

        string descriptionFolder;
        public string DescriptionFolder
        {
            get => descriptionFolder ?? Type.ToString();
            set => descriptionFolder = value;
        }
        string descriptionFile;
        public string DescriptionFile
        {
            get => descriptionFile ?? Type.ToString();
            set => descriptionFile = value;
        }
    }
}
