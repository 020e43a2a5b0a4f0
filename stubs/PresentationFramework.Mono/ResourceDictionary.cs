// Stand-in for System.Windows.ResourceDictionary of WPF's PresentationFramework (test runs under
// Mono only): keeps the entries set on it and looks keys up in itself, then in the merged
// dictionaries, the last merged first. Source loads nothing. Like WPF, it makes pack: URIs
// (pack://application:,,,/...) valid once it is in use.
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public class ResourceDictionary
    {
        private readonly Hashtable _entries = new Hashtable();

        static ResourceDictionary()
        {
            if (!UriParser.IsKnownScheme("pack"))
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
        }

        public Uri Source { get; set; }

        public Collection<ResourceDictionary> MergedDictionaries { get; } = new Collection<ResourceDictionary>();

        public object this[object key]
        {
            get
            {
                if (_entries.ContainsKey(key))
                    return _entries[key];
                for (int i = MergedDictionaries.Count - 1; i >= 0; i--)
                {
                    var value = MergedDictionaries[i][key];
                    if (value != null)
                        return value;
                }
                return null;
            }
            set { _entries[key] = value; }
        }
    }
}
