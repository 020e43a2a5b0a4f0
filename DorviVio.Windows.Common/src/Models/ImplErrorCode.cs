namespace DorviVio.Windows.Common.Models
{
    /// <summary>
    /// Error codes of the storage service that LocalFileSyncTask turns into a conflict entry (a
    /// name the storage refuses). The service's numbers for them are nowhere in this tree; until
    /// they are filled in, these stand outside every code the service sends, so no reply is taken
    /// for them.
    /// </summary>
    public enum ImplErrorCode
    {
        EC_INVALID_FILENAME = int.MinValue,
        EC_INVALID_FILE_NAME = int.MinValue + 1,
    }
}
