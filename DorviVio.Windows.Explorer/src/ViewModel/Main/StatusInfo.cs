/*
 * Holds the item counts and selected size for a status display; the class attributes add
 * property-change notification. Setting SelectedSize also recomputes the formatted size string,
 * which is the only way SelectedHrSize changes.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class StatusInfo
    {
        private int _totalCount = 0;
        private int _selectedCount = 0;

        private long _size = 0;
        /// <summary>
        /// Stays empty until SelectedSize is first assigned.
        /// </summary>
        private string _hrSize = "";

        public int TotalCount
        {
            get => _totalCount;
            set => _totalCount = value;
        }

        public int SelectedCount
        {
            get => _selectedCount;
            set => _selectedCount = value;
        }


        public long SelectedSize
        {
            get => _size;
            set
            {
                _size = value;
                // Recomputed on every assignment so the formatted text always matches the raw byte
                // count.
                _hrSize = FSUtil.FormatSize(_size);
            }
        }

        [Reference]
        public virtual string SelectedHrSize => _hrSize ?? "";
    }

}
