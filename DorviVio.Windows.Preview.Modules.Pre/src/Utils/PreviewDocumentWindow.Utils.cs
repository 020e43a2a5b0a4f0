/*
 * Resolves each configured browser's TypeName with Type.GetType and keeps the type only when its
 * public static IsInstalled property returns true. The result is cached in a static field on first
 * access, and PreviewDocumentWindow reads it to pick its helper type.
 */
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Preview.Common.Configuration;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Utils
{
    /// <summary>
    /// Lists the browser types that are configured and report themselves installed, in
    /// configuration order; the first entry is the default (an empty pair when there is none).
    /// </summary>
    public static class BrowsersList
    {
        #region Properties

        /// <summary>
        /// Filled on first access and never rebuilt, so a runtime installed later is picked up only
        /// after a restart.
        /// </summary>
        private static List<KeyValuePair<string, Type>> sSupportedBrowsers;

        public static KeyValuePair<string, Type> DefaultBrowser => SupportedBrowsers.FirstOrDefault();

        public static List<KeyValuePair<string, Type>> SupportedBrowsers
        {
            get
            {
                if (sSupportedBrowsers == null)
                {
                    sSupportedBrowsers = new List<KeyValuePair<string, Type>>();
                    try
                    {
                        // A null Browsers collection is replaced by one default Browser, whose
                        // Name and TypeName come from that class.
                        var browsers = PreviewSection.GetConfig().Browsers ?? Array.AsReadOnly(new[] { new Browser() });
                        foreach (var b in browsers)
                        {
                            try
                            {
                                // A type that fails to load, or whose IsInstalled throws, is
                                // skipped by the empty catch; a missing property counts as false.
                                var type = Type.GetType(b.TypeName, true);
                                var isInstalled = type.GetProperty("IsInstalled", BindingFlags.Static | BindingFlags.Public);
                                var result = (bool)(isInstalled?.GetValue(null) ?? false);
                                if (result) sSupportedBrowsers.Add(new KeyValuePair<string, Type>(b.Name, type));
                            }
                            catch (Exception) { }
                        }
                    }
                    catch
                    {
                        // If reading the configuration fails, the default Browser is added without
                        // the IsInstalled check; this Type.GetType overload returns null rather
                        // than throwing, so the Type may be null.
                        var defaultBrowser = new Browser();
                        var type = Type.GetType(defaultBrowser.TypeName);
                        sSupportedBrowsers.Add(new KeyValuePair<string, Type>(defaultBrowser.Name, type));
                    }
                }
                return sSupportedBrowsers;
            }
        }

        #endregion Properties
    }
}
