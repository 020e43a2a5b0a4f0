using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    /// <summary>
    /// Defines the <see cref="StorageType"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum StorageType : int
    {
        /// <summary>
        /// The numbers are serialized through the data contract, so a new storage type needs a new
        /// value, never a reused one.
        /// </summary>
        Unknown = 0,
        SP = 1,
        CIFS = 2,
        S3 = 3,
        Azure = 4,
        O365 = 5,
        LocalDrive = 6,
        WebDAV = 7,
        Ali = 8,
        SFTP = 9,
        // Read by FolderSyncTask (a drive whose folder names come with a trailing separator); the
        // next free number.
        Reference = 10
    }
}
