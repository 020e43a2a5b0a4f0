using System.Collections.Generic;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// Converts the changed storage settings into StorageInfo at construction; a null list throws
    /// here.
    /// </summary>
    public class StoragesChangedMessage
    {
        public List<StorageInfo> Storages { get; private set; }

        public StoragesChangedMessage(List<StorageSettings> changedStorages)
        {
            Storages = changedStorages.ConvertAll(s => s.ToStorageInfo());
        }
    }
}
