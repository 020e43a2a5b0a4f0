/*
 * Treats two storages as equal when their Names match, using ordinal case-sensitive comparison,
 * for hash sets and LINQ set operations; both Names must be non-null.
 */
using System.Collections.Generic;

namespace DorviVio.Windows.Common.Config
{
    public class StorageItemComparer : IEqualityComparer<StorageSettings>
    {
        public bool Equals(StorageSettings site1, StorageSettings site2)
        {
            return site1.Name.Equals(site2.Name);
        }

        public int GetHashCode(StorageSettings site)
        {
            return site.Name.GetHashCode();
        }
    }
}
