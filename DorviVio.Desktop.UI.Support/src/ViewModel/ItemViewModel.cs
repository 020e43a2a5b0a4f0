/*
 * Display fields for one item row: its name, location and URL.
 */
namespace DorviVio.Desktop.UI.Support.ViewModel
{
    #region ItemViewModel
    public class ItemViewModel
    {
        public string Name { get; set; }

        public string Location { get; set; }

        public string Url { get; set; }
        
    } 
    #endregion
}
