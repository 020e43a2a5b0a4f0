/*
 * Declares an internal class with no members, so it holds no state or behavior.
 */
namespace DorviVio.Desktop.UI.Telerik
{
    internal class UiTelerikModule
    {
    }
}
