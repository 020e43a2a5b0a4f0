using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using System.Collections.Generic;

namespace DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Holds the tag categories and default tags once the load task fills them in.
    /// </summary>
    public class LoadTagCategoriesItemParameters : FileActivityItemParameters
    {
        /// <summary>
        /// Gets or sets the document tag categories.
        /// </summary>
        /// <value>
        /// The document tag categories.
        /// </value>
        public List<DocumentTagCategoryEx> DocumentTagCategories { get; set; }

        /// <summary>
        /// Gets or sets the default document tags.
        /// </summary>
        /// <value>
        /// The default document tags.
        /// </value>
        public List<DocumentTag> DocumentTagsDefault { get; set; }
    }
}
