using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Interfaces
{
    /// <summary>
    /// Defines the <see cref="IApiDrivesProvider"/>: the user's drives, looked up by name or id.
    /// </summary>
    public interface IApiDrivesProvider
    {
        void AddStorage(StorageInfo storageInfo);

        void RemoveStorage(string storageName);

        void RemoveAllStorages();

        string GetDriveId(string driveName);

        StorageInfo GetDriveById(string driveId);
    }
}
