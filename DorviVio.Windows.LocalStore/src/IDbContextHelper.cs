namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Hands out the database context of the local store kept for a thread.
    /// </summary>
    public interface IDbContextHelper
    {
        T GetDbContext<T>(int threadId) where T : FileCacheDbContext;
    }
}
