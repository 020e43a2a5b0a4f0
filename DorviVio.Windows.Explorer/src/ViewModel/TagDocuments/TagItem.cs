/*
 * Holds a document tag's id, name, default flag and category id as a view-model item that raises
 * property-change notifications.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.TagDocuments
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class TagItem
    {
        public int Id { get; set; }

        public string Title { get; set; }
        public bool IsDefault { get; set; }
        public int CategoryId { get; set; }

        /// <summary>
        /// Copies the tag's values once, with Name becoming Title, so later changes to the tag do
        /// not show here; a null tag throws.
        /// </summary>
        public TagItem(DorviVio.Windows.Common.EsShare2.DocumentTag tag)
        {
            Id = tag.Id;
            Title = tag.Name;
            IsDefault = tag.IsDefault;
            CategoryId = tag.CategoryId;
        }
    }
}
