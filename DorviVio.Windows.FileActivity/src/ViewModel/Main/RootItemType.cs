/*
 * Classifies root items. DorviVio is zero, so an unassigned field of this type reads as DorviVio.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    public enum RootItemType
    {
        DorviVio = 0,
        Storage = 1,
        SharedStorage = 2,
        Shared = 3,
        FileRequest = 4,
        QuickAccess = 5,
        DrivesGroup = 6,
    }
}
