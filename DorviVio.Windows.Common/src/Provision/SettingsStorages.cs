/*
 * Holds a single Editable flag that is false unless set.
 */
namespace DorviVio.Windows.Common.Provision
{
    public class SettingsStorages
    {
        public bool Editable;
    }
}
