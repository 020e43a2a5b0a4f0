/*
 * Parameter object adding one flag, IsReloadSettings, which starts false, to
 * FileActivityItemParameters.
 */
namespace DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters
{
    public class AutoProvisionItemParameters : DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters.FileActivityItemParameters
    {
        public bool IsReloadSettings
        {
            get;
            set;
        }
    }
}
