/*
 * Subtype of FileUploadException, so handlers that catch FileUploadException also catch this.
 */
namespace DorviVio.Windows.FileActivity.Exceptions.FileActivity
{
    public class SameFileContentException : FileUploadException
    {
        public SameFileContentException(string message) : base(message) { }
    }
}
