namespace DorviVio.Windows.LocalStore.Messaging
{
    /// <summary>
    /// Kind of change a DbItemMessage reports. Started is sent once when the application has
    /// started; the others follow a saved change.
    /// </summary>
    public enum DbItemChange
    {
        None,
        Started,
        Added,
        Modified,
        Deleted
    }
}
