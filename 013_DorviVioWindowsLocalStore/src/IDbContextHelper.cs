namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Hands out database contexts of the local store: a new one, or the one kept for a thread.
    /// </summary>
    public interface IDbContextHelper
    {
        T GetDbContext<T>() where T : FileCacheDbContext;

        T GetDbContext<T>(int threadId) where T : FileCacheDbContext;
    }
}
