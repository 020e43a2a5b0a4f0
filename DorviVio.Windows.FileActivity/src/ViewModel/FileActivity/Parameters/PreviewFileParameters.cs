/*
 * Holds a preview URL that is set once in the constructor and cannot be changed afterwards.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters
{
    public class PreviewFileParameters : FileActivityItemParameters
    {
        public string PreviewUrl { get; }

        public PreviewFileParameters(string previewUrl)
        {
            PreviewUrl = previewUrl;
        }
    }
}
