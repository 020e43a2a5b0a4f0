/*
 * Carries the outcome of validating a name: whether it is valid, the valid name, and the matching
 * storage properties.
 */
using DorviVio.Windows.Common.EsMobile;
using StorageProperties = DorviVio.Windows.Common.Config.StorageProperties;

namespace DorviVio.Windows.Common.Data
{
    public class ValidateNameResult
    {
        public bool IsValid { get; set; }
        public string ValidName { get; set; }
        public StorageProperties StorageConfig { get; set; }
    }
}
