/*
 * Extends share options with file-request settings and adds a required-Title check on top of the
 * base validation, reported both as Validate's result and as a message from GetErrors.
 */
using System.Collections.Generic;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.CreateFileRequest
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileRequestOptionsItem : ShareOptionsItem
    {
        #region Properties

        public string Title { get; set; }

        public bool IsNoOfUploads { get; set; }
        public bool IsFileSizeLimit { get; set; }
        public string FileExtensions { get; set; }
        public int MaxNoOfUploads { get; set; }
        public long MaxFileSize { get; set; }
        public int RequestId { get; set; }

        #endregion

        public FileRequestOptionsItem(CreateShareWindowState parent) : base(parent)
        {
        }

        #region Override Methods

        public override bool Validate()
        {
            // Keeping the base result means a base failure still returns false even when Title is
            // filled.
            bool returnValue = base.Validate();

            if (string.IsNullOrEmpty(Title))
            {
                returnValue = false;
                // Signals that Title's errors changed, so listeners can re-query GetErrors for the
                // message.
                OnErrorsChanged(nameof(Title));
            }
            return returnValue;
        }

        public override System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // The as cast yields null if the base returns another collection type; that case falls
            // through to a new empty list.
            List<string> errorsList = base.GetErrors(propertyName) as List<string>;

            // Base errors win: if any exist for this property, they are returned unchanged and the
            // Title check is skipped.
            if (errorsList?.Count > 0)
                return errorsList;
            // Everything remaining is validation
            if (errorsList == null)
                errorsList = new List<string>();

            // Only null or empty fails; a whitespace title such as " " passes.
            if (nameof(Title).Equals(propertyName) && string.IsNullOrEmpty(Title))
                errorsList.Add("Please enter title");

            return errorsList;
        }

        #endregion
    }
}
