/*
 * Empty base type from which the specific parameter classes derive.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters
{
    public class FileActivityItemParameters
    {
    }
}
