/*
 * Generic lazy singleton for a settings object of type T, backed by a SettingsSerializer<T>. Each
 * closed type SettingsBase<X> has its own lock, serializer and instance, since C# statics are per
 * generic instantiation. Instance loads on first access through Reload and Load. Load,
 * UpdateSettings and Save take oLock around the shared state.
 */
using System;
using GalsaRio.Log;

namespace GalsaRio.Common.Config
{
    public class SettingsBase<T> where T : class
    {
        protected static object oLock = new object();
        protected static SettingsSerializer<T> mSerializer = null;
        protected static T mInstance = null;

        protected static string mFileName;
        protected static Action? AfterLoad;

        /// <summary>
        /// Falls back to a fresh T when loading yields null. The lock is re-entrant, so the nested
        /// lock taken in Load does not deadlock.
        /// </summary>
        public static T Instance
        {
            get
            {
                lock (oLock)
                {
                    if (mInstance == null)
                    {
                        Reload();
                    }
                    if (mInstance == null)
                    {
                        mInstance = Activator.CreateInstance<T>();
                    }
                    return mInstance;
                }
            }
        }

        /// <summary>
        /// A non-empty folderPath replaces the serializer. A null or empty one reuses the existing
        /// serializer, or creates one with that value when none exists. On an exception the error
        /// is logged and null is returned.
        /// </summary>
        public static T Load(string folderPath)
        {
            T ret = null;
            lock (oLock)
            {
                try
                {
                    if (mSerializer == null || !String.IsNullOrEmpty(folderPath))
                        mSerializer = new SettingsSerializer<T>(folderPath);

                    ret = mSerializer.Load();
                    if (ret == null)
                    {
                        ret = Activator.CreateInstance<T>();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "SettingsBase.Instance: {0}", ret);
                }
            }
            return ret;
        }
        public static void Reload()
        {
            mInstance = Load(null);
        }

        /// <summary>
        /// Runs updater on the shared mInstance, which is null until Instance or Reload has loaded
        /// it. It saves only when updater returns true, and a null updater does nothing.
        /// </summary>
        public void UpdateSettings(Func<T, bool> updater)
        {
            lock (oLock)
            {
                if (updater != null)
                {
                    var save = updater(mInstance);
                    if (save)
                        Save();
                }
            }
        }

        /// <summary>
        /// Requires a prior Load, since mSerializer is only created there.
        /// </summary>
        public static void Save()
        {
            lock (oLock)
            {
                mSerializer.Save(mInstance);
            }
        }
    }
}
