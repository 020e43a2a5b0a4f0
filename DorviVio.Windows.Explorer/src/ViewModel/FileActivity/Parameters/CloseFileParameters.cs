using System;
using System.Xml.Serialization;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Options for closing a file. The flags are supplied by the caller rather than looked up,
    /// because the file's check-out state may already have changed by the time the close is
    /// handled.
    /// </summary>
    public class CloseFileParameters : FileActivityItemParameters
    {
        /// <summary>
        /// Specifies if the file being closed is allowed to be uploaded (if it's checked out)
        /// This is used in Edit Offline feature. Note that this should only be used internally, 
        /// which is why it's not made an overridden FileActivityItemParameters method. 
        /// </summary>
        public Boolean AllowUploadOpenedFile { get; set; }

        /// <summary>
        /// What application it's being closed from
        /// </summary>
        public String AssociatedAppName { get; set; }

        /// <summary>
        /// It's possible to find out if the file passed in was check-out, but there are situations
        /// where the file is checked in already by the time the close file event occurs, and we
        /// need a way to pass in the information.
        /// </summary>
        public Boolean IsFileTypeForCheckOut { get; set; }

        /// <summary>
        /// The caller has the knowledge on whether they have checked out the file and will tell
        /// us so that we don't have to go back to the server to double-check with alternate credentials..
        /// </summary>
        public Boolean WasCheckedOut { get; set; }

        /// <summary>
        /// Whether the file was modified since check out.
        /// </summary> 
        public Boolean IsModified { get; set; }

        /// <summary>
        /// Whether the file was saved as or not.
        /// </summary> 
        public Boolean IsSavedAs { get; set; }    

        /// <summary>
        /// XmlSerializer skips this handle, so a deserialized instance always has IntPtr.Zero here.
        /// Set it again in-process after any XML round trip.
        /// </summary>
        [XmlIgnore]
        public IntPtr WindowHandle { get; set; }
    }
}
