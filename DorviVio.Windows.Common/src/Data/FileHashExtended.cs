/*
 * Subclasses FileHash so a hash can be built as a field-by-field copy of an existing one: custom,
 * entire and partial hash, and part size.
 */
using DorviVio.Windows.Common.EsMobile;

namespace DorviVio.Windows.Common.Data
{
    public class FileHashExtended : FileHash
    {
        public FileHashExtended ( ){ }
        public FileHashExtended(FileHash fileHash)
        {
            this.CustomHash = fileHash.CustomHash;
            this.EntireHash = fileHash.EntireHash;
            this.PartialHash = fileHash.PartialHash;
            this.PartSize = fileHash.PartSize;
        }
    }
}
