/*
 * Holds one search mode's display data; the two class attributes have PostSharp and Fody weave
 * property-change notification into its properties.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Runtime.CompilerServices;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class SearchModeItem
    {
        public SearchMode Id { get; set; }

        public string Text { get; set; } = "";

        public bool IsCurrent { get; set; }

        /// <summary>
        /// Defaults to true, unlike Hint, which starts null.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public bool IsVisible { get; set; }

        public string Hint { get; set; }
    }
}
