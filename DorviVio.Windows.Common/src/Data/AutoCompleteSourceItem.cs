namespace DorviVio.Windows.Common.Data
{
    /// <summary>
    /// Marks an item that can be offered by an autocomplete suggestions textbox.
    /// </summary>
    public interface AutoCompleteSourceItem
    {
    }
}
