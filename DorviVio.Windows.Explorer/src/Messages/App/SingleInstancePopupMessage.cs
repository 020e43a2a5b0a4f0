/*
 * Message carrying a path for the single-instance popup.
 */
namespace DorviVio.Windows.Explorer.Messages.App
{
    public class SingleInstancePopupMessage
    {
        public string Path { get; set; }
    }
}
