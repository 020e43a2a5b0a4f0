namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Who queued an ESFiles row, in its EventSource column. Local changes the sync engine queues
    /// itself travel the watcher's upload path and carry the watcher's code.
    /// </summary>
    public enum EventSource
    {
        Server = ESFiles.SERVER_EVENT,
        SyncEngine = ESFiles.SYSTEM_WATCHER_EVENT,
    }
}
