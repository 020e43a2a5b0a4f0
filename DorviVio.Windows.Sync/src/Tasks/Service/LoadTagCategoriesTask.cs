/*
 * Fetches all document tag categories from the server and stores them, ready for selection, in
 * Item.Parameters as a LoadTagCategoriesItemParameters. Only active tags are kept, a "<No Tag>"
 * entry with Id -1 is put first in each non-mandatory category, and each category's first default
 * tag is collected into a separate list. When the call fails or returns no categories, both lists
 * in the parameters are null.
 */
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Sync.Tasks.Service
{
    public class LoadTagCategoriesTask : FileActivityTask
    {
        private IUserApi _userApi;

        public LoadTagCategoriesTask(Windows.FileActivity.ViewModel.FileActivity.FileActivityItem item,
            IUserApi userApi)
            : base(item)
        {
            _userApi = userApi;
        }

        protected override void Process()
        {
            var retVal = _userApi.GetAllDocumentTags().Result;

            List<Common.Data.DocumentTagCategoryEx> docTagsCategories = null;
            List<Common.EsShare2.DocumentTag> docTagsDefault = null;
                
            if (retVal.IsSuccess && retVal.Result != null)
            {
                List<Common.EsShare2.DocumentTagCategory> cats = retVal.Result.ToList();

                if (cats != null && cats.Count > 0)
                {
                    docTagsCategories = new List<DorviVio.Windows.Common.Data.DocumentTagCategoryEx>();
                    docTagsDefault = new List<Common.EsShare2.DocumentTag>();

                    cats.ForEach(c =>
                    {
                        // Inactive tags are dropped before the placeholder is added.
                        var tags = c.Tags.Where(t => t.IsActive).ToList();
                        if (tags == null) tags = new List<Common.EsShare2.DocumentTag>();

                        if (!c.IsMandatory)
                        {
                            // Inserted at index 0 so it comes first, and only where the category
                            // is not mandatory.
                            tags.Insert(0, new Common.EsShare2.DocumentTag()
                            {
                                CategoryId = c.Id,
                                Name = "<No Tag>",
                                Id = -1
                            });
                        }

                        // Only the first tag flagged IsDefault in each category is recorded;
                        // categories without one add nothing.
                        var dt = tags.FirstOrDefault(t => t.IsDefault);
                        if (dt != null)
                        {
                            docTagsDefault.Add(dt);
                        }

                        // Overwrites the category's own Tags, so the wrapper below holds the
                        // filtered list along with any placeholder.
                        c.Tags = tags.ToArray();

                        docTagsCategories.Add(new Common.Data.DocumentTagCategoryEx(c));
                    });
                }
            }

            Item.Parameters = new LoadTagCategoriesItemParameters()
            {
                DocumentTagCategories = docTagsCategories,
                DocumentTagsDefault = docTagsDefault
            };
        }
    }
}
