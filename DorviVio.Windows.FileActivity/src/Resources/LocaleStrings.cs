/*
 * Exposes localized strings as properties read from one shared static ResourceDictionary; each
 * construction rebuilds that dictionary and makes the new object the one Instance returns.
 */
using System;
using System.Reflection;
using System.Windows;

namespace DorviVio.Windows.FileActivity.Resources
{
    public class LocaleStrings
    {
        static private ResourceDictionary sLocaleStrings;
        static private LocaleStrings sInstance;

        public string StringErrorPathTooLong
        {
            // Each getter looks up its key in the merged dictionaries, and the as-cast yields null
            // when the entry is not a string.
            get { return sLocaleStrings["StringErrorPathTooLong"] as String; }
        }

        public string StringErrorTaskCancelledByUser
        {
            get { return sLocaleStrings["StringErrorTaskCancelledByUser"] as String; }
        }

        public string StringErrorTaskCancelledByFSW
        {
            get { return sLocaleStrings["StringErrorTaskCancelledByFSW"] as String; }
        }

        public string StringErrorTaskWaitingForFSW
        {
            get { return sLocaleStrings["StringErrorTaskWaitingForFSW"] as String; }
        }

        static public LocaleStrings Instance
        {
            get
            {
                // The constructor assigns sInstance itself, so the new object is not kept here;
                // this path merges no localized overrides.
                if (sInstance == null)
                {
                    new LocaleStrings(null);
                }
                return sInstance;
            }
        }

        public LocaleStrings(ResourceDictionary localized)
        {
            var l = new ResourceDictionary();
            l.Source = new System.Uri("pack://application:,,,/" + GetType().Assembly.GetName().Name + ";component/Resources/LocaleStrings.xaml"); ;

            sLocaleStrings = new ResourceDictionary();
            // WPF searches merged dictionaries from last added to first, so entries in localized
            // override defaults with the same key.
            sLocaleStrings.MergedDictionaries.Add(l);
            if (localized != null)
            {
                sLocaleStrings.MergedDictionaries.Add(localized);
            }
            sInstance = this;
        }
    }
}
