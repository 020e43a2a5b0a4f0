/*
 * Carries flags and an associated application name describing one file-open operation, adding only
 * settable properties to the shared file activity parameters.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters
{
    public class OpenFileParameters : FileActivityItemParameters
    {
        public bool IsFileTypeForCheckOut { get; set; }

        public bool WasCheckedOut { get; set; }

        public bool IsFileOpened { get; set; }

        public string AssociatedAppName { get; set; }

        public bool IsFileReopen { get; set; }

        public bool IsLocalFileNewer { get; set; }

        public bool IsWebEdit { get; set; }

        public bool IsOpenLocalFile { get; set; }

        /// <summary>
        /// Lists five of the eight properties as name: value pairs, leaving out IsFileReopen,
        /// IsWebEdit and IsOpenLocalFile; a null AssociatedAppName prints as empty text.
        /// </summary>
        public override string ToString() =>
            $@"IsFileTypeForCheckOut: {IsFileTypeForCheckOut}, WasCheckedOut: {WasCheckedOut}, IsFileOpened: {IsFileOpened}, IsLocalFileNewer: {
                    IsLocalFileNewer
                }, AssociatedAppName: {AssociatedAppName}";
    }
}
