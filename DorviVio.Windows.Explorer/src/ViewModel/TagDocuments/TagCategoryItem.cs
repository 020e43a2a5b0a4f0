using System;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Desktop.UI.Support;
using DorviVio.Windows.Common.Data;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.TagDocuments
{
    /// <summary>
    /// Property setters raise change notifications for the UI.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class TagCategoryItem
    {
        public int Id { get; set; }
        public string Title { get; set; }

        public bool IsMandatory { get; set; }

        public List<TagItem> Tags { get; set; } = new List<TagItem>();

        public int SelectedTagIndex { get; set; }

        public TagCategoryItem(DocumentTagCategoryEx tagCategoryEx)
        {
            Id = tagCategoryEx.Id;
            IsMandatory = tagCategoryEx.IsMandatory;
            Title = tagCategoryEx.Name;
            // Inactive tags are dropped here, so indexes refer to the filtered list, not the
            // source category's tags. The "<No Tag>" entry (Id -1) that LoadTagCategoriesTask puts
            // first in an optional category is kept: choosing it clears the category's tag.
            Tags = tagCategoryEx.Tags.Where(t => t.IsActive || t.Id == DocumentTagCategoryEx.NO_TAGS_ID).Select(t => new TagItem(t)).ToList();
            TagItem defaultTag = Tags.FirstOrDefault(t => t.IsDefault);
            // When no kept tag is default, index 0 is used; if the category keeps no tag, 0 points
            // past the empty list, so readers must check Tags.Count first.
            SelectedTagIndex = defaultTag != null ? Tags.IndexOf(defaultTag) : 0;
        }
    }
}
