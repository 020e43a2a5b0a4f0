/*
 * Storage access levels as a data contract in the schema namespace, each pinned to a fixed number.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    /// <summary>
    /// Defines the <see cref="StorageAccess"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum StorageAccess : int
    {
        NotApplicable = 0,
        NoAccess = 1,
        Reader = 2,
        Contributor = 3,
        Author = 4,
        Owner = 5,
        /// <summary>
        /// Numbered after Owner, so comparing by number places Viewer above it.
        /// </summary>
        Viewer = 6
    }
}
