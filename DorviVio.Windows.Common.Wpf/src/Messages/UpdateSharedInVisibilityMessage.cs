namespace DorviVio.Windows.Common.Wpf.Messages
{
    /// <summary>
    /// Tells views whether the shared-in area should be shown.
    /// </summary>
    public class UpdateSharedInVisibilityMessage
    {
        public bool IsVisible { get; set; }
    }
}
