namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// The kinds of server item an uploaded ESFiles row records in its EventSource column; any
    /// other value there (a watcher or server event, or none yet) is replaced by EsFile when the
    /// row takes the server's file information.
    /// </summary>
    public enum EsEventSource
    {
        EsFile = 0,
        EsLink = 1,
        EsFolder = 2,
    }
}
