/*
 * Holds a key and two arrays of ids, for document tags and for categories to clear.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters
{
    public class CreateDocumentParameters : FileActivityItemParameters
    {
        public string Key { get; set; }

        public int[] DocTagsId { get; set; }

        public int[] ClearCategoriesId { get; set; }
    }
}
