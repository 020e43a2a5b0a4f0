/*
 * Drive permissions numbered Read 0 to Edit 5 in declaration order; reordering renumbers them.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum DrivePermissions
    {
        Read,
        Write,
        Delete,
        Owner,
        Download,
        Edit
    }
}
