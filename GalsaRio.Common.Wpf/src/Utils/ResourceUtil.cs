using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace GalsaRio.Common.Wpf.Utils
{
    public static class ResourceUtil
    {
        /// <summary>
        /// Loads the dictionary for the current UI culture (localizedPathFormat with the culture
        /// name, e.g. "en-US", as {0}); when the culture has none, the default dictionary.
        /// </summary>
        public static ResourceDictionary LoadLocaleStrings(string localizedPathFormat, string defaultPath)
        {
            try
            {
                return Load(string.Format(localizedPathFormat, CultureInfo.CurrentUICulture.Name));
            }
            catch (IOException)
            {
                return Load(defaultPath);
            }
        }

        private static ResourceDictionary Load(string path)
        {
            return new ResourceDictionary { Source = new Uri(path, UriKind.RelativeOrAbsolute) };
        }
    }
}
