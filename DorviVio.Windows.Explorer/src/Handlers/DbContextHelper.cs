/*
 * Hands out store contexts, either a fresh one per call or one cached per context type and thread
 * id. The cache is emptied on ClearOverlayCacheMessage, so later calls build new contexts.
 */
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.Sync.Messages;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class DbContextHelper : IDbContextHelper
    {
        readonly object fLock = new object();
        /// <summary>
        /// Keyed by context type, then by thread id; it is only touched under fLock.
        /// </summary>
        private Dictionary<Type, Dictionary<int, object>> dbCaches = new Dictionary<Type, Dictionary<int, object>>();

        public DbContextHelper(IMessenger messenger)
        {
            messenger.Register<ClearOverlayCacheMessage>(this, ClearOverlayCacheMessageHandler);
        }

        public T GetDbContext<T>() where T : FileCacheDbContext
        {
            // Fully qualified because this class shares its name with the LocalStore helper; each
            // call asks that helper to build a new context.
            return DorviVio.Windows.LocalStore.Helpers.DbContextHelper.Instance.InitFileCacheContext<T>();
        }

        public T GetDbContext<T>(int threadId) where T : FileCacheDbContext
        {
            // Example: two calls with thread id 7 for the same type return the same object, while
            // id 8 gets its own. The lock covers both lookups and the build, so two callers cannot
            // store different contexts for one key.
            lock (fLock)
            {
                if (!dbCaches.TryGetValue(typeof(T), out var cache))
                {
                    cache = new Dictionary<int, object>();
                    dbCaches.Add(typeof(T), cache);
                }

                if (!cache.TryGetValue(threadId, out var dbContext))
                {
                    dbContext = GetDbContext<T>();
                    cache[threadId] = dbContext;
                }

                return (T)dbContext;
            }
        }

        public void ResetOverlayCache()
        {
            lock (fLock)
            {
                // The inner maps are cleared before the outer one is emptied, under the same lock
                // the lookups use.
                dbCaches?.ToList().ForEach(c =>
                {
                    c.Value.Clear();
                });

                dbCaches?.Clear();
            }
        }
        private void ClearOverlayCacheMessageHandler(ClearOverlayCacheMessage obj)
        {
            ResetOverlayCache();
        }
    }
}
