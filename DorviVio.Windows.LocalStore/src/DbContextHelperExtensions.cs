namespace DorviVio.Windows.LocalStore
{
    public static class DbContextHelperExtensions
    {
        /// <summary>
        /// The shared downloads context, opened once by Helpers.DbContextHelper.DoInitializeDb.
        /// </summary>
        public static DownloadsDbContext DownloadsDb(this IDbContextHelper dbContextHelper)
        {
            return Helpers.DbContextHelper.Instance.DownloadsDb;
        }
    }
}
