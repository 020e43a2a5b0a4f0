/*
 * Holds one source-and-destination pair in a file conflict and the choice made for it. FromItem
 * and ToItem are set from outside, and the read-only properties take the title, modification time
 * and editor from them, giving null while an item is unset. IsOverwrite starts true and
 * IsSubfolder starts false. Property-change notification comes from the PostSharp and Fody
 * attributes on the class, not from hand-written events.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;

namespace DorviVio.Windows.Explorer.ViewModel.CommonDialog
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileOverwriteInfo
    {

        #region File info

        StorageItem fromItem;
        public StorageItem FromItem
        {
            get { return fromItem; }
            set { fromItem = value; }
        }

        StorageItem toItem;
        public StorageItem ToItem
        {
            get { return toItem; }
            set { toItem = value; }
        }

        public string Title
        {
            get
            {
                return FromItem?.Title;
            }
        }
       
        public DateTime? FromLastModified
        {
            get
            {
                return FromItem?.Modified;
            }
        }

        public string FromModifiedBy
        {
            get
            {
                return FromItem?.ModifiedBy;
            }
        }

        public DateTime? ToLastModified
        {
            get
            {
                return ToItem?.Modified;
            }
        }

        public string ToModifiedBy
        {
            get
            {
                return ToItem?.ModifiedBy;
            }
        }

        /// <summary>
        /// A new entry defaults to overwriting until the flag is cleared.
        /// </summary>
        bool isOverwrite = true;

        public bool IsOverwrite
        {
            get { return isOverwrite; }
            set { isOverwrite = value; }
        }


        bool isSubFolder = false;
        public bool IsSubfolder
        {
            get { return isSubFolder; }
            set { isSubFolder = value; }
        }

        string stringNoConflict;
        public string StringNoConflict
        {
            get
            {
                return stringNoConflict;
            }
            set
            {
                stringNoConflict = value;
            }
        }

        public bool IsStringNoConflict
        {
            get
            {
                // Any assigned non-null value makes this true, and only null makes it false.
                return StringNoConflict != null;
            }
        }

        /// <summary>
        /// This value is computed from both items, so it is kept out of the generated change
        /// notifications.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsSame
        {
            get
            {
                // Because each null-conditional result must equal true, the result is false when
                // either item is missing or FromItem has no ModifiedBy. For example, equal
                // Modified values and the same ModifiedBy on both items give true, while a
                // different editor gives false.
                return FromItem?.Modified.Equals(ToItem?.Modified) == true && FromItem?.ModifiedBy?.Equals(ToItem?.ModifiedBy) == true;
            }
        }

        #endregion
    }
}
