/*
 * File item view model adding nothing to ItemViewModel.
 */
namespace DorviVio.Desktop.UI.Support.ViewModel
{
    #region FileViewModel
    public class FileViewModel 
        : ItemViewModel
    {

    } 
    #endregion
}
