/*
 * Holds one file version's metadata for display, and keeps a readable size string in step with the
 * raw byte count whenever Size is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Explorer.ViewModel.FileVersions {
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class VersionItem
    {
        public string VersionNo { get; set; }


        public DateTime Uploaded { get; set; }

        public DateTime Modified { get; set; }


        public string ModifiedBy { get; set; }

        public string Comments { get; set; }

        public StorageItem File { get; set; }


        long _size;
        public long Size
        {
            get => _size;
            set
            {
                _size = value;
                // The formatted text is recomputed only here, so Size must be assigned through
                // this setter for HrSize to change.
                _hrSize = FSUtil.FormatSize(_size);
            }
        }

        string _hrSize = "";

        /// <summary>
        /// Stays empty until Size is first set, not a formatted zero, and any null falls back to an
        /// empty string.
        /// </summary>
        public virtual string HrSize => _hrSize??"";

        public bool IsLastVersion { get; set; }

    }
}
