namespace DorviVio.Windows.Explorer.Messages
{
    /// <summary>
    /// Asks the main window to select every file of the selected folder (true) or to keep only the
    /// current selection.
    /// </summary>
    public class ToggleSelectItemsMessage
    {
        public bool? Message { get; set; }
    }
}
