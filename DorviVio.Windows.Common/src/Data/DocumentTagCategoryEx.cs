/*
 * Extends a document tag category with the index of its selected tag. The copy constructor takes a
 * base category's fields and preselects the first tag that is both active and default. The two
 * attributes weave change notification into the properties for data binding.
 */
using System;
using System.Linq;
using DorviVio.Windows.Common.EsShare2;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Common.Data
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class DocumentTagCategoryEx : DocumentTagCategory
    {
        /// <summary>
        /// Selected documenttag
        /// </summary>
        public int TagsSelectedIndex { get; set; }
        public const int NO_TAGS_ID = -1;

        public DocumentTagCategoryEx ( )
        {
        }

        public DocumentTagCategoryEx ( DocumentTagCategory doc )
        {
            this.Description = doc.Description;
            this.Id = doc.Id;
            this.IsMandatory = doc.IsMandatory;
            this.Name = doc.Name;
            this.Tags = doc.Tags;
            // Tags may be null; then tag stays null and TagsSelectedIndex keeps its int default of
            // 0, as it also does when no tag is both active and default.
            var tag = doc.Tags?.FirstOrDefault(t => t.IsActive && t.IsDefault);
            if (tag != null)
            {
                // Searches the same array reference just assigned from doc.Tags, so the match is
                // found: a default tag in slot 2 gives index 2.
                this.TagsSelectedIndex = Array.IndexOf(this.Tags, tag);
            }
        }
    }
}
