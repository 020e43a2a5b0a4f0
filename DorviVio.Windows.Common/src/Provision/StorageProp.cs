/*
 * Per-storage-type upload part-size limits, with a copy constructor and a conversion to
 * StorageProperties that carries over all five fields.
 */
using DorviVio.Windows.Common.Config;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    public class StorageProp
    {
        public StorageType StorageType;
        public long MinPartSize;
        public long MaxPartSize;
        public bool IsSupportPartialUpload;
        public long DefaultPartSize;
        public StorageProp()
        {
        }

        /// <summary>
        /// Copies all five fields, so storageProp must be non-null.
        /// </summary>
        public StorageProp(StorageProp storageProp)
        {
            StorageType = storageProp.StorageType;
            MinPartSize = storageProp.MinPartSize;
            MaxPartSize = storageProp.MaxPartSize;
            IsSupportPartialUpload = storageProp.IsSupportPartialUpload;
            DefaultPartSize = storageProp.DefaultPartSize;
        }

        /// <summary>
        /// Returns a new StorageProperties on each call, so changing the result does not alter this
        /// object.
        /// </summary>
        public StorageProperties ToStorageProperties()
        {
            return new StorageProperties
            {
                StorageType = StorageType,
                MinPartSize = MinPartSize,
                MaxPartSize = MaxPartSize,
                DefaultPartSize = DefaultPartSize,
                IsSupportPartialUpload = IsSupportPartialUpload,
            };
        }
    }
}
