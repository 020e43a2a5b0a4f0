/*
 * FileCacheDbContext over the given connection that sets _TAG to its own type name,
 * UploadsDbContext.
 */
using GalsaRio.Log;
using System.Data.Common;
using System.Data.Entity;

namespace DorviVio.Windows.LocalStore
{
    public class UploadsDbContext : FileCacheDbContext
    {
        public static readonly string TAG = typeof(UploadsDbContext).Name;

        public UploadsDbContext(DbConnection dbConnection): base(dbConnection)
        {
            _TAG = TAG;
        }       

	}
}
